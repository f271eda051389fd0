// Stands in for Microsoft.Phone.Shell.PhoneApplicationService (Windows Phone): the application's one
// service object, with the State dictionary that lives while the process lives, and the setting that
// keeps the phone's screen from locking while the user is idle.
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    /// <summary>Whether the phone may lock the screen when the user is idle.</summary>
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public sealed class PhoneApplicationService
    {
        private static readonly PhoneApplicationService mCurrent = new PhoneApplicationService();
        private readonly Dictionary<string, object> mState = new Dictionary<string, object>();

        /// <summary>The service of the running application.</summary>
        public static PhoneApplicationService Current
        {
            get { return mCurrent; }
        }

        /// <summary>Values kept by the application across its own deactivation and activation.</summary>
        public IDictionary<string, object> State
        {
            get { return mState; }
        }

        /// <summary>
        /// Idle detection for the user. A desktop window has no phone lock screen to hold off, so the
        /// value is only kept.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }
}
