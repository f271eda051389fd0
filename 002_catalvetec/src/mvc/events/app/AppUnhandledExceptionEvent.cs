/*
 * Event named AppUnhandledExceptionEvent that carries the exception given to its constructor in
 * Args.
 */
using System;
using ca.talvetec.view.mvc;
using ca.talvetec.data;

namespace ca.talvetec.mvc.events.app
{
	public class AppUnhandledExceptionEvent : EventDispatcher
	{
		public Exception Args;

		public AppUnhandledExceptionEvent( Exception args ) : base("AppUnhandledExceptionEvent")
		{
			Args = args;
		}
	}
}
