using ca.talvetec.view.mvc;
using ca.talvetec.mvc.model;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.scene;
using ca.talvetec.xna.view;

namespace ca.talvetec.mvc.commands.device
{
	/// <summary>
	/// Load scene command is a command for pre-loading a scene with provided scene name.
	/// </summary>
	public class LoadSceneCommand : ICommand
	{
		/// <summary>Execute the command.</summary>
		/// <param name="e">Event.</param>
		public void Execute(EventDispatcher e)
		{
			LoadSceneEvent evt = (LoadSceneEvent)e;
						
			SceneManager manager = AppModel.Instance.Interface.Manager;
			if (manager != null)
			{
				AppModel.Instance.LoadScene = (XnaScene)manager.FindScene(evt.SceneName);
				// Go to the loading scene.
				new NavigateToEvent("loading").Dispatch();
			}
		}
	}
}
