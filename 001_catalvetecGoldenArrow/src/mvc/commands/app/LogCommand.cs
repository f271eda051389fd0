/*
 * Writes each log event to debug output as the local time, the severity in parentheses, a dash and
 * the event data.
 */
using ca.talvetec.mvc.events.app;
using ca.talvetec.view.mvc;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class LogCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            LogEvent evt = (LogEvent)e;
            System.Diagnostics.Debug.WriteLine(System.DateTime.Now.ToString() + " (" + evt.Severity.ToString() + ") - " + evt.Data);
        }
    }
}
