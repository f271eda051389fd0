// Stands in for Silverlight's System.Windows.Resources.StreamResourceInfo: a resource stream, as
// Application.GetResourceStream returns and takes it. Nothing here reads the MIME content type, so
// the constructor takes it and keeps it nowhere.
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}
