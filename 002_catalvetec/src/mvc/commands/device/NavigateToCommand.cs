/*
 * Switches the scene manager to the scene named by a navigate event, first recording the current
 * scene name in the shared history that the back command pops.
 */
using ca.talvetec.view.mvc;
using ca.talvetec.data;

using ca.talvetec.mvc.model;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.scene;
using ca.talvetec.xna.view;

namespace ca.talvetec.mvc.commands.device
{
	/// <summary>
	/// Navigate to command which navigates to the provided scene name.
	/// </summary>
	public class NavigateToCommand : ICommand
	{
		/// <summary>Execute the command.</summary>
		/// <param name="e">Event.</param>
		public void Execute(EventDispatcher e)
		{
			NavigateToEvent evt = (NavigateToEvent)e;
						
			SceneManager manager = AppModel.Instance.Interface.Manager;
			if (manager != null)
			{
                // History is skipped when the event opts out, when no scene is current, or when
                // the target is already showing, so navigating again to the current scene adds no
                // entry.
                if (evt.IncludeInHistory &&
                    AppModel.Instance.Interface.SceneHistory != null &&
                    manager.CurrentScene != null &&
                    manager.CurrentScene.SceneName != evt.SceneName)
				{
                    AppModel.Instance.Interface.SceneHistory.Add(manager.CurrentScene.SceneName);
				}
				
                manager.SetScene(evt.SceneName);
			}
		}
	}
}
