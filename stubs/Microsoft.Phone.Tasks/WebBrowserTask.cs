// Stands in for Microsoft.Phone.Tasks.WebBrowserTask (Windows Phone), which opens a web page in the
// phone's browser. Here Show writes the address the phone would have opened to standard output;
// nothing is fetched.
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed class WebBrowserTask
    {
        /// <summary>The address of the page to open.</summary>
        public string URL { get; set; }

        /// <summary>Writes "WebBrowserTask: <URL>" to standard output.</summary>
        public void Show()
        {
            Console.Out.WriteLine("WebBrowserTask: " + URL);
            Console.Out.Flush();
        }
    }
}
