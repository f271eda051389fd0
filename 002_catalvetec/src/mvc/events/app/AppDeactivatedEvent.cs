/*
 * An event with no payload, dispatched under the name AppDeactivatedEvent.
 */
using ca.talvetec.view.mvc;
using ca.talvetec.data;

namespace ca.talvetec.mvc.events.app
{
	public class AppDeactivatedEvent : EventDispatcher
	{
		public AppDeactivatedEvent() : base("AppDeactivatedEvent")
		{
		}
	}
}
