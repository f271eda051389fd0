/*
 * Makes the app the scene manager: on construction it publishes itself to the shared app model so
 * commands can reach it, then maps event names to the command types that handle them.
 */
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.xna;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.view;
using ca.talvetec.view.mvc;
using ca.talvetec.animation;
using ca.talvetec.scene;
using ca.talvetec.resource;

using ca.talvetec.mvc.model;
using ca.talvetec.mvc.commands.device;
using ca.talvetec.mvc.commands.config;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.mvc.events;

namespace ca.talvetec.mvc
{
	/// <summary>App class.</summary>
	public class App : SceneManager
	{
		/// <summary>App constructor.</summary>
		public App()
		{ 
			// Navigation and load-scene commands read the manager from here and do nothing while
			// it is null, so this must run before those events are dispatched.
			AppModel.Instance.Interface.Manager = this;

			// Each key must match the name the event passes to its base constructor, e.g.
			// LoadSceneEvent uses "LoadSceneEvent".
			Controller<string>.Set("SupportedDeviceOrientationEvent", typeof(ca.talvetec.mvc.commands.device.SupportedDeviceOrientationCommand));
			Controller<string>.Set("ExitEvent", typeof(ca.talvetec.mvc.commands.device.ExitCommand));
			Controller<string>.Set("NavigateBackEvent", typeof(ca.talvetec.mvc.commands.device.NavigateBackCommand));
			Controller<string>.Set("NavigateToEvent", typeof(ca.talvetec.mvc.commands.device.NavigateToCommand));
            Controller<string>.Set("LoadSceneEvent", typeof(ca.talvetec.mvc.commands.device.LoadSceneCommand));
            
            Controller<string>.Set("SetLocaleEvent", typeof(ca.talvetec.mvc.commands.config.SetLocaleCommand));
		}
	}
}
