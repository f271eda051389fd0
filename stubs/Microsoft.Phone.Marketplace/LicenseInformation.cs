// Stands in for Microsoft.Phone.Marketplace.LicenseInformation (Windows Phone), which asks the phone's
// store whether the running application was bought. There is no store here, so the answer is always
// "trial": the game keeps its trial limits and nothing can switch it to paid.
namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        /// <summary>
        /// True while the application has not been bought: always, since no store can sell it here.
        /// </summary>
        public bool IsTrial()
        {
            return true;
        }
    }
}
