/*
 * A UI element type that adds nothing to its base beyond construction.
 */
namespace ca.talvetec.xna.ui
{
    public class Frame : UIElement
    {
        public Frame()
            :
            base()
        {
        }
    }
}
