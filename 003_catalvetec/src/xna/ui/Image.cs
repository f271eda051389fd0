using ca.talvetec.math;
using ca.talvetec.resource.xml.xnaml;
using ca.talvetec.ui;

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
