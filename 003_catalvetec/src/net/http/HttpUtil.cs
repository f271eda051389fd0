/*
 * Resolves URLs against the address the Silverlight application was loaded from: a relative url is
 * appended to that address's folder, and a url starting with "/" is appended to the scheme and
 * host, the part before the third "/".
 */
using System;
using System.Windows;

namespace ca.talvetec.net.http
{
    public static class HttpUtil
    {
        public static string HostUrl
        {
            get { return Application.Current.Host.Source.ToString(); }
        }

        public static string GetAbsoluteUrl(string url)
        {
			string hostUrl = HttpUtil.HostUrl;
            string serverRootUrl = hostUrl.Substring(0, hostUrl.LastIndexOf("/") + 1);
            
            if (url.StartsWith("/"))
            {
                return serverRootUrl.Substring(0,
                                               serverRootUrl.IndexOf("/",
                                                                     serverRootUrl.IndexOf("/",
                                                                                           serverRootUrl.IndexOf("/") + 1) +
                                                                     1)) + url;
            }


            return serverRootUrl + url;
        }
    }
}
