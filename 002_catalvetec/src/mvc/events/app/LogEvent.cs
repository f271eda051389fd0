/*
 * Event named LogEvent that carries a text entry and an integer severity, both stored unchanged.
 */
using ca.talvetec.view.mvc;
using ca.talvetec.data;

namespace ca.talvetec.mvc.events.app
{
	public class LogEvent : EventDispatcher
	{
		public string Data;
		public int Severity;

		public LogEvent( string data, int severity ) : base("LogEvent")
		{
			Data = data;
			Severity = severity;
		}
	}
}
