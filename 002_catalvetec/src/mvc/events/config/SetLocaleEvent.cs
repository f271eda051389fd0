/*
 * Defines an event carrying a requested locale code; SetLocaleCommand replaces a null or empty
 * code with the current culture's language.
 */
#region Using Directives


using ca.talvetec.view.mvc;

#endregion

namespace ca.talvetec.mvc.events.config
{
    public class SetLocaleEvent : EventDispatcher
    {
        public string LocaleCode = null;
        public SetLocaleEvent(string localeCode)
            : base("SetLocaleEvent")
        {
            LocaleCode = localeCode;
        }
    }
}
