/*
 * Applies the orientation requested by a SupportedDeviceOrientationEvent to the graphics device
 * manager held by the app model's interface.
 */
using ca.talvetec.view.mvc;
using ca.talvetec.data;
using ca.talvetec.mvc.events.device;
using ca.talvetec.view;
using ca.talvetec.mvc.model;
using Microsoft.Xna.Framework;

namespace ca.talvetec.mvc.commands.device
{
	public class SupportedDeviceOrientationCommand : ICommand
	{
		public void Execute( EventDispatcher e )
		{
			SupportedDeviceOrientationEvent orientation_event = (SupportedDeviceOrientationEvent)e;
			GraphicsDeviceManager g = AppModel.Instance.Interface.Graphics;
			// With no graphics manager available, the request is dropped without any effect.
			if( g != null )
			{
				if( orientation_event.Orientation == SupportedDeviceOrientationEvent.SupportedOrientation.Landscape )
				{
					g.SupportedOrientations = DisplayOrientation.LandscapeLeft;
				}
				else if( orientation_event.Orientation == SupportedDeviceOrientationEvent.SupportedOrientation.Portrait )
				{
					g.SupportedOrientations = DisplayOrientation.Portrait;
				}
                else
				{
                    // Any other orientation value allows both portrait and left landscape.
                    g.SupportedOrientations = DisplayOrientation.Portrait | DisplayOrientation.LandscapeLeft;
				}

				// New SupportedOrientations take effect only once ApplyChanges is called.
				g.ApplyChanges();
			}
		}
	}
}
