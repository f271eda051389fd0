/*
 * On deactivation, dispatches SaveUserDataEvent so user data is saved exactly as it is on closing.
 */
using ca.talvetec.mvc.events.app;
using ca.talvetec.view.mvc;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class AppDeactivatedCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            AppDeactivatedEvent evt = (AppDeactivatedEvent)e;
            new SaveUserDataEvent().Dispatch();
        }
    }
}
