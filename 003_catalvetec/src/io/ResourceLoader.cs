using System.IO;
using ca.talvetec.io.streams;

namespace ca.talvetec.io
{
    /*
     * Reads a whole content file (a path relative to the application's folder) into memory.
     */
    public static class ResourceLoader
    {
        public static byte[] Open(string path)
        {
            Stream stream = ResourceStream.GetStream(path);
            if (stream == null)
                return null;

            using (stream)
            {
                MemoryStream bytes = new MemoryStream();
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
