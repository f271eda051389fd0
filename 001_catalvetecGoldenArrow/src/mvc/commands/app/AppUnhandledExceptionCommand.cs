/*
 * Receives the unhandled-exception event and only casts it; no logging, recovery or other action
 * follows.
 */
using ca.talvetec.mvc.events.app;
using ca.talvetec.view.mvc;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class AppUnhandledExceptionCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            AppUnhandledExceptionEvent evt = (AppUnhandledExceptionEvent)e;
        }
    }
}
