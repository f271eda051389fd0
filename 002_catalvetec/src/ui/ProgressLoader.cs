/*
 * Builds an XnaProgress from an XML node whose sprite attribute names an XnaSprite in the resource
 * DataObject; if that value is missing or of another type, it returns null. It then reads the
 * sprite's frame, the range, the current value and the red, green and blue tint, each only when
 * its attribute is present.
 */
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;
using ca.talvetec.ui;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.controls;

namespace ca.talvetec.ui
{
    public static class ProgressLoader
    {
        public static XnaProgress Load(XmlNode node, DataObject resource)
        {
            object sprite = resource.GetValue(node.GetAttributeValue("sprite"));
            if ( sprite != null && sprite is XnaSprite )
            {
                XnaProgress element = new XnaProgress();
                element.SetSprite((XnaSprite)sprite);

                // With no frame attribute, the sprite shows its full frame instead of a single
                // frame index.
                XmlItem item = node.GetAttribute("frame");
                if ( item != null )
                {
                    element.Sprite.SetFrame(item.ValueInt);
                }
                else
                {
                    element.Sprite.ShowFullFrame();
                }

                // Minimum, maximum and value are assigned in this order, and any absent one keeps
                // the element's own value.
                item = node.GetAttribute("minimum");
                if ( item != null )
                {
                    element.Minimum = item.ValueDouble;
                }

                item = node.GetAttribute("maximum");
                if ( item != null )
                {
                    element.Maximum = item.ValueDouble;
                }

                item = node.GetAttribute("value");
                if ( item != null )
                {
                    element.Value = item.ValueDouble;
                }

                item = node.GetAttribute("r");
                if ( item != null )
                {
                    // Each channel scales a 0 to 1 value to a byte, for example 0.5 × 255 = 127.5,
                    // cast to 127; alpha is never read here.
                    element.Sprite.Colour.R = (byte)(item.ValueDouble * byte.MaxValue);
                }

                item = node.GetAttribute("g");
                if ( item != null )
                {
                    element.Sprite.Colour.G = (byte)(item.ValueDouble * byte.MaxValue);
                }

                item = node.GetAttribute("b");
                if ( item != null )
                {
                    element.Sprite.Colour.B = (byte)(item.ValueDouble * byte.MaxValue);
                }

                return element;
            }
            else
            {
                return null;
            }
        }
    }
}
