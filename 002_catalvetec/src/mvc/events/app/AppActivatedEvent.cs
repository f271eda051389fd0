using Microsoft.Xna.Framework;

using ca.talvetec.view.mvc;

namespace ca.talvetec.mvc.events.app
{	
	/// App activated event.
	public class AppActivatedEvent : EventDispatcher
	{	
		/// AppActivatedEvent constructor.
		public AppActivatedEvent() : base("AppActivatedEvent")
		{
		}
	}
}
