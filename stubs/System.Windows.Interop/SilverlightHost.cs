// Stands in for Silverlight's System.Windows.Interop.SilverlightHost: only Source, the address the
// application was loaded from, taken from the environment variable CATALVETEC_HOST_SOURCE (for example
// http://127.0.0.1:8080/ClientBin/app.xap). Unset, Source is an empty relative uri.
namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Uri Source
        {
            get { return new Uri(Environment.GetEnvironmentVariable("CATALVETEC_HOST_SOURCE") ?? "", UriKind.RelativeOrAbsolute); }
        }
    }
}
