/*
 * UI element whose only addition is a Stretch flag, true by default.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.ui
{
    public class Image : UIElement
    {
        public bool Stretch;

        public Image()
        {
            Stretch = true;
        }
    }
}
