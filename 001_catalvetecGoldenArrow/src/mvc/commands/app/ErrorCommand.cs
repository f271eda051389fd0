/*
 * Command for an error event; Execute only casts the dispatched object to ErrorEvent.
 */
using ca.talvetec.view.mvc;
using ca.talvetec.mvc.events.app;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class ErrorCommand : ICommand
    {
        public void Execute( EventDispatcher e)
        {
            ErrorEvent evt = (ErrorEvent)e;
        }
    }
}
