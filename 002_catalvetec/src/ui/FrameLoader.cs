/*
 * Builds an XnaFrame that shows one frame of a sprite taken from the resource dictionary by name.
 * It returns null if that name is missing or not a sprite; optional r, g, b and angle attributes
 * tint and rotate it.
 */
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;
using ca.talvetec.xna.controls;
using ca.talvetec.ui;
using ca.talvetec.xna.ui;
using ca.talvetec.animation;

namespace ca.talvetec.ui
{
    public static class FrameLoader
    {
        public static XnaFrame Load(XmlNode node, DataObject resource)
        {
            object sprite = resource.GetValue(node.GetAttributeValue("sprite"));
            if ( sprite != null && sprite is XnaSprite )
            {
                XnaFrame element = new XnaFrame();
                element.SetSprite((XnaSprite)sprite);
                element.Frame = node.GetAttributeValueInt("frame");

                XmlItem item;
                if ( (item=node.GetAttribute("r")) != null )
                {
                    // Colour channels are given from 0 to 1 and scaled to bytes, e.g. 0.5 times
                    // 255 is 127.5, which the cast truncates to 127.
                    element.Sprite.Colour.R = (byte)(item.ValueDouble * byte.MaxValue);
                }

                if ( (item=node.GetAttribute("g")) != null )
                {
                    element.Sprite.Colour.G = (byte)(item.ValueDouble * byte.MaxValue);
                }

                if ( (item=node.GetAttribute("b")) != null )
                {
                    element.Sprite.Colour.B = (byte)(item.ValueDouble * byte.MaxValue);
                }

                if ( (item=node.GetAttribute("angle")) != null )
                {
                    // The angle is stored as given, with no unit conversion.
                    element.Sprite.Rotation = (float)item.ValueDouble;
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
