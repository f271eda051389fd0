/*
 * Navigation event that carries a target scene name and whether the move is kept in history; the
 * one-argument constructor leaves history off.
 */
namespace ca.talvetec.mvc.events.navigation
{
	public class NavigateToEvent : ca.talvetec.view.mvc.EventDispatcher
	{
		public string SceneName;
		
		public bool IncludeInHistory;
		
		public NavigateToEvent(string sceneName) : base("NavigateToEvent")
		{
			SceneName = sceneName;
			IncludeInHistory = false;
		}
		
		public NavigateToEvent(string sceneName, bool includeInHistory) : base("NavigateToEvent")
		{
			SceneName = sceneName;
			IncludeInHistory = includeInHistory;
		}
	}
}
