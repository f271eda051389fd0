using ca.talvetec.view.mvc;

namespace ca.talvetec.mvc.events.navigation
{	
	/// <summary>
	/// Load scene event.
	/// </summary>
	public class LoadSceneEvent : EventDispatcher
	{	
		/// <summary>Name of the scene to load.</summary>
		public string SceneName;

		/// <summary>LoadSceneEvent constructor.</summary>
		/// <param name="sceneName">Name of the scene to load.</param>
		public LoadSceneEvent(string sceneName) : base("LoadSceneEvent")
		{
			SceneName = sceneName;
		}
	}
}
