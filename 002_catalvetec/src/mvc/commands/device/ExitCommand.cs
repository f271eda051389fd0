/*
 * Handles an exit event by calling the static ExitDelegate if one is assigned; with none set,
 * executing does nothing.
 */
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.view.mvc;
using ca.talvetec.data;

namespace ca.talvetec.mvc.commands.device
{
    public class ExitCommand : ICommand
    {
        public delegate void OnExitDelegate();

        /// <summary>
        /// Static, so every ExitCommand shares one handler.
        /// </summary>
        public static OnExitDelegate ExitDelegate;

        public void Execute(EventDispatcher e)
        {
            ExitEvent arg = ( ExitEvent )e;
            if ( ExitDelegate != null )
            {
                ExitDelegate();
            }
        }
    }
}
