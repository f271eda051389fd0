using ca.talvetec.view.mvc;

namespace ca.talvetec.mvc.events.navigation
{	
	/// <summary>
	/// Exit event.
	/// </summary>
	public class ExitEvent : EventDispatcher
	{	
		/// <summary>ExitEvent constructor.</summary>
		public ExitEvent() : base("ExitEvent")
		{
		}
	}
}
