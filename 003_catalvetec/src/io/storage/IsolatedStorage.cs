/*
 * Maps storage paths onto files under one per-user folder and raises an event after each change.
 * Every public member resolves its path through GetFullPath. FileExists, DirectoryExists and
 * OpenFile with FileMode.Open treat a path outside the folder as missing, while the other members
 * go through GetCheckedPath and throw IsolatedStorageException. Events receive the path as the
 * caller wrote it, not the full path, and fire only after the file system call has returned.
 */
using System;
using System.IO;
using System.Reflection;

namespace ca.talvetec.io.storage
{
	/*
	 * The application's own storage: a folder for the current user on this machine, named after
	 * the application (LocalApplicationData/<entry assembly name>). Paths are relative to it, a
	 * leading '/' included, and may not leave it. Opening a missing file with FileMode.Open gives
	 * null instead of an exception.
	 */
	public class IsolatedStorage : IStorage
	{
		public event DelegateOnFileCreated OnFileCreated;
		public event DelegateOnFileOpened OnFileOpened;
		public event DelegateOnFileRemoved OnFileRemoved;

		public event DelegateOnDirectoryCreated OnDirectoryCreated;
		public event DelegateOnDirectoryRemoved OnDirectoryRemoved;

		private string mRoot;

		public IsolatedStorage()
		{
			Assembly entry = Assembly.GetEntryAssembly();
			string name = entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName;
			// The root is made absolute once here, so it compares as a plain string prefix against
			// the absolute paths built by GetFullPath.
			mRoot = Path.GetFullPath( Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create ), name ) );
			Directory.CreateDirectory( mRoot );
		}

		// Full path of a storage path, or null when it would lie outside the storage folder.
		private string GetFullPath( string path )
		{
			// Leading separators are trimmed because Path.Combine returns a rooted second argument
			// unchanged, which would drop mRoot. For example, "/save/a.dat" becomes
			// <root>/save/a.dat, while "../x" resolves above the root and fails the check below.
			string full = Path.GetFullPath( Path.Combine( mRoot, path.TrimStart( '/', '\\' ) ) );
			// The separator is appended so that a sibling folder whose name starts with the root's
			// name, such as <root>2, does not pass as inside.
			if ( full != mRoot && !full.StartsWith( mRoot + Path.DirectorySeparatorChar ) )
				return null;
			return full;
		}

		private string GetCheckedPath( string path )
		{
			string full = GetFullPath( path );
			if ( full == null )
				throw new System.IO.IsolatedStorage.IsolatedStorageException( "Path is outside the application storage: " + path );
			return full;
		}

		public long AvailableSpace
		{
			get { return new DriveInfo( mRoot ).AvailableFreeSpace; }
		}

		public long TotalSpace
		{
			get { return new DriveInfo( mRoot ).TotalSize; }
		}

		public long UsedSpace
		{
			get
			{
				long used = 0;
				// Every file below the root is listed and measured on each read, so the cost grows
				// with the number of files.
				foreach ( string file in Directory.GetFiles( mRoot, "*", SearchOption.AllDirectories ) )
					used += new FileInfo( file ).Length;
				return used;
			}
		}

		public Stream CreateFile( string path )
		{
			return OpenFile( path, FileMode.Create, FileAccess.ReadWrite, FileShare.None );
		}

		public Stream OpenFile( string path, FileMode mode )
		{
			// FileStream accepts FileMode.Append only with write access, so Append gets Write and
			// every other mode gets ReadWrite.
			return OpenFile( path, mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite, FileShare.None );
		}

		public Stream OpenFile( string path, FileMode mode, FileAccess access )
		{
			return OpenFile( path, mode, access, FileShare.None );
		}

		public Stream OpenFile( string path, FileMode mode, FileAccess access, FileShare share )
		{
			string full = GetFullPath( path );
			// Existence is checked before the stream is made, so OnFileCreated fires only for a
			// file that did not exist. An outside path counts as missing, so FileMode.Open returns
			// null for it while other modes throw.
			bool exists = full != null && File.Exists( full );
			if ( mode == FileMode.Open && !exists )
				return null;

			Stream stream = new FileStream( GetCheckedPath( path ), mode, access, share );

			if ( !exists && OnFileCreated != null )
				OnFileCreated( path );
			if ( OnFileOpened != null )
				OnFileOpened( path, mode, access, share );
			return stream;
		}

		public void RemoveFile( string path )
		{
			// File.Delete does not throw for a missing file, so OnFileRemoved is raised for it as
			// well.
			File.Delete( GetCheckedPath( path ) );
			if ( OnFileRemoved != null )
				OnFileRemoved( path );
		}

		public bool FileExists( string path )
		{
			string full = GetFullPath( path );
			return full != null && File.Exists( full );
		}

		public string[] GetFileList( string path )
		{
			return GetFileList( path, "*" );
		}

		public string[] GetFileList( string path, string searchPattern )
		{
			string[] files = Directory.GetFiles( GetCheckedPath( path ), searchPattern );
			for ( int i = 0; i < files.Length; i++ )
				files[i] = Path.GetFileName( files[i] );
			return files;
		}

		public StorageFileInfo GetFileInfo( string path )
		{
			StorageFileInfo info = new StorageFileInfo();
			info.FileSize = new FileInfo( GetCheckedPath( path ) ).Length;
			return info;
		}

		public void CreateDirectory( string path )
		{
			Directory.CreateDirectory( GetCheckedPath( path ) );
			if ( OnDirectoryCreated != null )
				OnDirectoryCreated( path );
		}

		public void RemoveDirectory( string path )
		{
			// Without the recursive flag, Directory.Delete throws for a folder that is not empty,
			// and then no event is raised.
			Directory.Delete( GetCheckedPath( path ) );
			if ( OnDirectoryRemoved != null )
				OnDirectoryRemoved( path );
		}

		public bool DirectoryExists( string path )
		{
			string full = GetFullPath( path );
			return full != null && Directory.Exists( full );
		}

		public string[] GetDirectoryList( string path )
		{
			return GetDirectoryList( path, "*" );
		}

		public string[] GetDirectoryList( string path, string searchPattern )
		{
			string[] directories = Directory.GetDirectories( GetCheckedPath( path ), searchPattern );
			for ( int i = 0; i < directories.Length; i++ )
				directories[i] = Path.GetFileName( directories[i] );
			return directories;
		}
	}
}
