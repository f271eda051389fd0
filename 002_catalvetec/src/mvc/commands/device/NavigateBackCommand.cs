using ca.talvetec.view.mvc;
using ca.talvetec.data;

using ca.talvetec.mvc.model;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.scene;
using ca.talvetec.xna.view;

namespace ca.talvetec.mvc.commands.device
{
	/// <summary>
	/// Navigate back command.
	/// </summary>
	public class NavigateBackCommand : ICommand
	{
		/// <summary>Execute the command.</summary>
		/// <param name="e">Event.</param>
		public void Execute(EventDispatcher e)
		{
			NavigateBackEvent evt = (NavigateBackEvent)e;
			
			SceneManager manager = AppModel.Instance.Interface.Manager;
			if (manager != null)
			{
                if (evt.CancelArgs == null)
				{	// Navigating back is not cancelable.
					Collection<string> history = AppModel.Instance.Interface.SceneHistory;
					if (history != null && history.Count > 0)
					{	// Navigating backwards!
						// Remove the last entry instead of the first one.
						string lastScene = history[history.Count - 1]; history.RemoveAt(history.Count - 1);
					
						manager.SetScene(lastScene);
					}
				}
				else
				{	// Per scene/UI Element cancelable navigate back.  This is used to show back
					// navigation confirmation or when the UI isn't at the root of the hierarchy yet
					// and back needs to take UI back a step in the hierarchy instead of showing the
					// previous screen.
					if (manager.CurrentScene is NavigatableScene)
					{	// Scene has not been specified, just cancel the operation is fine.
                        if (evt.CancelArgs != null)
                        {
                            evt.CancelArgs.Cancel = ((NavigatableScene)manager.CurrentScene).CanNavigateBack();
                        }
                        else
                        {	// Leave it up to the scene then.
							((NavigatableScene)manager.CurrentScene).CanNavigateBack();
                        }
					}
				}
			}
		}
	}
}
