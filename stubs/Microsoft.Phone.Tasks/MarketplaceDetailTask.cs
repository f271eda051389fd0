// Stands in for Microsoft.Phone.Tasks.MarketplaceDetailTask (Windows Phone), which opens an
// application's page in the phone's store; with no content identifier given, the page of the
// running application. Here Show writes which store page the phone would have opened to standard
// output; nothing is fetched or bought.
using System;
using System.Reflection;

namespace Microsoft.Phone.Tasks
{
    public sealed class MarketplaceDetailTask
    {
        /// <summary>Writes "MarketplaceDetailTask: store page of <application>" to standard output.</summary>
        public void Show()
        {
            Assembly app = Assembly.GetEntryAssembly();
            Console.Out.WriteLine("MarketplaceDetailTask: store page of " + (app != null ? app.GetName().Name : "this application"));
            Console.Out.Flush();
        }
    }
}
