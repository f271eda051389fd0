/*
 * Resolves the locale a SetLocaleEvent asks for and imports the matching entry from the app
 * model's supported-locale list, falling back to the list's first entry when nothing matches.
 */
using ca.talvetec.view.mvc;
using ca.talvetec.mvc.model;
using ca.talvetec.mvc.events.config;

namespace ca.talvetec.mvc.commands.config
{
    public class SetLocaleCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            // The cast throws InvalidCastException if any other EventDispatcher is passed in.
            SetLocaleEvent evt = (SetLocaleEvent)e;
            // A null or empty code is replaced on the event itself with the current culture's
            // two-letter language, for example "fr".
            if (evt.LocaleCode == null || evt.LocaleCode.Length == 0)
            {
                evt.LocaleCode = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            }

            // i is declared outside the loop so the check below can tell a match (break leaves i
            // below Count) from a full scan with no match.
            int i = 0;
            for (; i < AppModel.Instance.SupportedLocale.Count; i++)
            {
                if (AppModel.Instance.SupportedLocale[i].LocaleCode == evt.LocaleCode)
                {
                    AppModel.Instance.Locale.Import(AppModel.Instance.SupportedLocale[i].Path, AppModel.Instance.SupportedLocale[i].LocaleCode);
                    break;
                }
            }

            // no matches, use global
            if (i == AppModel.Instance.SupportedLocale.Count && AppModel.Instance.SupportedLocale.Count > 0)
            {
                AppModel.Instance.Locale.Import(AppModel.Instance.SupportedLocale[0].Path, AppModel.Instance.SupportedLocale[0].LocaleCode);
            }
        }
    }
}
