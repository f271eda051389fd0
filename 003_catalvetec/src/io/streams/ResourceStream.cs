/*
 * Opens an embedded resource as a Stream from a relative URI of the form
 * "/assembly;component/path", and returns null instead of throwing when the resource can't be
 * opened.
 */
using System.IO;
using System.Reflection;
using System;
using System.Windows;

namespace ca.talvetec.io.streams
{
    public class ResourceStream
    {

        public static Stream GetStream(string path)
        {
            try
            {
                return Application.GetResourceStream(new Uri(path, UriKind.Relative)).Stream;
            }
            catch { }

            return null;
        }

        public static Stream GetStream(string assembly, string path)
        {
            // For assembly "Lib" and path "img/a.png", this asks for "/Lib;component/img/a.png".
            return GetStream("/" + assembly + ";component/" + path);
        }

        public static Stream GetStreamFromExecutingAssembly(string path)
        {
            string assemblyName = Assembly.GetExecutingAssembly().FullName;
            // FullName begins with the simple name, which ends at the first comma, so only that
            // part is kept.
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            return GetStream(assemblyName, path);
        }

    }
}
