/*
 * Event named ErrorEvent that pairs a descriptive message with an exception, both stored exactly
 * as given.
 */
using System;
using ca.talvetec.view.mvc;
using ca.talvetec.data;

namespace ca.talvetec.mvc.events.app
{
	public class ErrorEvent : EventDispatcher
	{
		public string Message;
		public Exception Error;

		public ErrorEvent( string message, Exception error ) : base("ErrorEvent")
		{
			Message = message;
			Error = error;
		}
	}
}
