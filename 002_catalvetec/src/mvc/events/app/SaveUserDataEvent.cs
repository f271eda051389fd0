/*
 * An event with no payload, dispatched under the name SaveUserDataEvent.
 */
using ca.talvetec.view.mvc;
using ca.talvetec.data;

namespace ca.talvetec.mvc.events.app
{
	public class SaveUserDataEvent : EventDispatcher
	{
		public SaveUserDataEvent() : base("SaveUserDataEvent")
		{
		}
	}
}
