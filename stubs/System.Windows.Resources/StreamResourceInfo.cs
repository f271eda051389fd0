// Stands in for Silverlight's System.Windows.Resources.StreamResourceInfo: a resource stream and its
// MIME content type, as Application.GetResourceStream returns and takes them.
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; private set; }

        public string ContentType { get; private set; }
    }
}
