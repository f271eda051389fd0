// Stands in for Silverlight's System.Windows.Application: Application.Current.Host (see SilverlightHost)
// and the resource lookups: content files shipped with the application, and entries of a zip package.
using System.IO;
using System.IO.Compression;
using System.Windows.Interop;
using System.Windows.Resources;
using Microsoft.Xna.Framework;

namespace System.Windows
{
    public class Application
    {
        private static readonly Application mCurrent = new Application();
        private readonly SilverlightHost mHost = new SilverlightHost();

        public static Application Current
        {
            get { return mCurrent; }
        }

        public SilverlightHost Host
        {
            get { return mHost; }
        }

        /// <summary>
        /// Opens the content file at a path relative to the application's folder, through
        /// MonoGame's TitleContainer. Returns null when there is no such file.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            try
            {
                return new StreamResourceInfo(TitleContainer.OpenStream(uriResource.OriginalString), null);
            }
            catch (FileNotFoundException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }
            return null;
        }

        /// <summary>
        /// Inflates the entry named by a relative uri out of the zip package in zipPackageStreamResourceInfo.
        /// Returns null when the package has no such entry. The package stream is left open.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(StreamResourceInfo zipPackageStreamResourceInfo, Uri uriResource)
        {
            string name = uriResource.OriginalString.TrimStart('/');
            using (ZipArchive zip = new ZipArchive(zipPackageStreamResourceInfo.Stream, ZipArchiveMode.Read, true))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (string.Equals(entry.FullName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        MemoryStream data = new MemoryStream();
                        using (Stream inflated = entry.Open())
                        {
                            inflated.CopyTo(data);
                        }
                        data.Position = 0;
                        return new StreamResourceInfo(data, null);
                    }
                }
            }
            return null;
        }
    }
}
