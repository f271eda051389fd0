/*
 * Builds an XnaImage around a sprite looked up by name in the resource DataObject, then applies
 * optional stretch, frame, colour and rotation attributes; returns null when the name does not
 * resolve to an XnaSprite.
 */
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.xml;
using ca.talvetec.data;
using ca.talvetec.resource;
using ca.talvetec.xna;
using ca.talvetec.mvc.model;
using ca.talvetec.renderer.particle.generator;
using ca.talvetec.renderer.particle;
using ca.talvetec.renderer.particle.interfaces;
using ca.talvetec.animation;
using ca.talvetec.animation.easing;
using ca.talvetec.xna.animation;
using ca.talvetec.math;
using ca.talvetec.xna.particle;
using ca.talvetec.xna.controls;

namespace ca.talvetec.ui
{
    public static class ImageLoader
    {
        public static XnaImage Load(XmlNode node, DataObject resource)
        {
            object sprite = resource.GetValue(node.GetAttributeValue("sprite"));
            if (sprite != null && sprite is XnaSprite)
            {
                XnaImage img = new XnaImage();
                img.SetSprite((XnaSprite)sprite);
                XmlItem stretch = node.GetAttribute("stretch");
                if (stretch != null)
                {
                    img.Stretch = stretch.ValueBool;
                }
                // With a frame attribute the sprite shows that frame number; without one it shows
                // its full frame.
                XmlItem frame = node.GetAttribute("frame");
                if (frame != null)
                {
                    img.Sprite.SetFrame(frame.ValueInt);
                }
                else
                {
                    img.Sprite.ShowFullFrame();
                }
                XmlItem r = node.GetAttribute("r");
                if (r != null)
                {
                    // Colour channels are given as fractions and scaled to bytes, truncating: 1.0
                    // gives 255 and 0.5 gives 127.
                    img.Sprite.Colour.R = (byte)(r.ValueDouble * 255);
                }
                XmlItem g = node.GetAttribute("g");
                if (g != null)
                {
                    img.Sprite.Colour.G = (byte)(g.ValueDouble * 255);
                }
                XmlItem b = node.GetAttribute("b");
                if (b != null)
                {
                    img.Sprite.Colour.B = (byte)(b.ValueDouble * 255);
                }
                XmlItem angle = node.GetAttribute("angle");
                if (angle != null)
                {
                    // The angle is applied as rotation about the z axis.
                    img.Rotation.z = angle.ValueDouble;
                }
                return img;
            }
            return null;
        }
    }
}
