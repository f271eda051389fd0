/*
 * Defines an abstract store of files and directories addressed by string paths, with handler types
 * for events about creating, opening and removing them. Files are read and written through the
 * Stream values that CreateFile and OpenFile return. The space properties report the store's
 * capacity, and listing methods return names as string arrays.
 */
using System.IO;

namespace ca.talvetec.io.storage
{
	// delegate - public//
	public delegate void DelegateOnFileCreated( string path );
	/// <summary>
	/// Carries the same mode, access and share values as the widest OpenFile overload.
	/// </summary>
	public delegate void DelegateOnFileOpened( string path, FileMode mode, FileAccess access, FileShare share );
	public delegate void DelegateOnFileRemoved( string path );

	public delegate void DelegateOnDirectoryCreated( string path );
	public delegate void DelegateOnDirectoryRemoved( string path );

	// interface - public //
	public interface IStorage
	{
		event DelegateOnFileCreated OnFileCreated;
		event DelegateOnFileOpened OnFileOpened;
		event DelegateOnFileRemoved OnFileRemoved;

		event DelegateOnDirectoryCreated OnDirectoryCreated;
		event DelegateOnDirectoryRemoved OnDirectoryRemoved;

		long AvailableSpace { get; }
		long TotalSpace { get; }
		long UsedSpace { get; }

		Stream CreateFile( string path );

		/// <summary>
		/// The shorter OpenFile overloads leave access and share to the implementing class.
		/// </summary>
		Stream OpenFile( string path, FileMode mode );
		Stream OpenFile( string path, FileMode mode, FileAccess access );
		Stream OpenFile( string path, FileMode mode, FileAccess access, FileShare share );

		void RemoveFile( string path );
		bool FileExists( string path );

		string[] GetFileList( string path );
		string[] GetFileList( string path, string searchPattern );
		StorageFileInfo GetFileInfo( string path );

		void CreateDirectory( string path );
		void RemoveDirectory( string path );
		bool DirectoryExists( string path );

		string[] GetDirectoryList( string path );
		string[] GetDirectoryList( string path, string searchPattern );
	}
}
