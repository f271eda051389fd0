/*
 * When the app closes, dispatches SaveUserDataEvent, which App binds to SaveUserDataCommand, so
 * user data is written out.
 */
using ca.talvetec.mvc.events.app;
using ca.talvetec.view.mvc;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class AppClosingCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            AppClosingEvent evt = (AppClosingEvent)e;
            new SaveUserDataEvent().Dispatch();
        }
    }
}
