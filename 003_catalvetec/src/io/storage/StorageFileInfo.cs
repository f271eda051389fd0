/*
 * Holds a file's size, which stays zero until a caller sets it.
 */
namespace ca.talvetec.io.storage {
	public class StorageFileInfo {
		public long FileSize = 0;
	}
}
