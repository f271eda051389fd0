/*
 * Event named NavigateBackEvent that can carry CancelEventArgs for the back request.
 */
using System.ComponentModel;
using ca.talvetec.view.mvc;
using ca.talvetec.data;

namespace ca.talvetec.mvc.events.navigation
{
	public class NavigateBackEvent : EventDispatcher
	{
		public CancelEventArgs CancelArgs;

		public NavigateBackEvent()
		: base("NavigateBackEvent")
		{
			// CancelArgs stays null here, so handlers must check for null before using it.
			CancelArgs = null;
		}

		public NavigateBackEvent(CancelEventArgs cancelArgs)
			: base("NavigateBackEvent")
		{
			CancelArgs = cancelArgs;
		}
	}
}
