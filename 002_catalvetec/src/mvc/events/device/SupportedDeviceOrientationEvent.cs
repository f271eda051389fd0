/*
 * Defines an event that carries which device orientations are supported, as a flags-style enum
 * value named "SupportedDeviceOrientationEvent" to its base.
 */
#region Using Directives


using ca.talvetec.view.mvc;

#endregion

namespace ca.talvetec.mvc.events.device
{
    public class SupportedDeviceOrientationEvent : EventDispatcher
    {
        public enum SupportedOrientation
        {
            Portrait = 0x01,
            Landscape = 0x02,
            /// <summary>
            /// Portrait (1) OR Landscape (2) gives 3, so a bitwise test against either single flag
            /// succeeds.
            /// </summary>
            PortraitOrLandscape = Portrait | Landscape
        } ;
        public SupportedOrientation Orientation;
        public SupportedDeviceOrientationEvent(SupportedOrientation orientation)
            : base("SupportedDeviceOrientationEvent")
        {
            Orientation = orientation;
        }
    }
}
