/*
 * On activation, restores user data saved in the phone's transient state under "recover" and
 * replaces AppModel's copy. A missing key, wrong type or failed deserialization is swallowed, and
 * the current data is kept.
 */
using ca.talvetec.mvc.events.app;
using ca.talvetec.mvc.model;
using ca.talvetec.view.mvc;
using Microsoft.Phone.Shell;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class AppActivatedCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            AppActivatedEvent evt = (AppActivatedEvent)e;

            // Recover the user data if the app is tombstoned
            try
            {
                byte[] bytes = (byte[])PhoneApplicationService.Current.State["recover"];
                if (bytes != null)
                {
                    AppModel.Instance.UserData = UserDataModel.Deserialize(bytes);
                }
            }
            catch { }
        }
    }
}
