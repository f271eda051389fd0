/*
 * Defines a payload-free event whose base is given the name "AppClosingEvent".
 */
#region Using Directives


using ca.talvetec.view.mvc;

#endregion

namespace ca.talvetec.mvc.events.app
{
    public class AppClosingEvent : EventDispatcher
    {
        public AppClosingEvent()
            : base("AppClosingEvent")
        {
        }
    }
}
