/*
 * Builds an XnaSprite from an XML node. It can first import frame data from a separate XML file
 * named by the file attribute, then binds a Texture2D found in the resource DataObject by the
 * texture attribute. Without that texture the method returns null and discards anything imported.
 * Frame, position, colour, rotation and scale are then set from attributes.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;

namespace ca.talvetec.resource
{
    public static class SpriteLoader
    {
        public static XnaSprite Load(XmlNode node, DataObject resource)
        {
            XnaSprite sprite = new XnaSprite();

            string file = node.GetAttributeValue("file");
            // A missing or empty file attribute, a stream that fails to open or XML that fails to
            // parse all skip the import without failing the load.
            if ( file != null && file.Length > 0 )
            {
                Stream stream = ca.talvetec.io.StreamLoader.Open(file);
                if ( stream != null )
                {
                    StreamReader reader = new StreamReader(stream);
                    string data = reader.ReadToEnd();
                    stream.Close();

                    XmlNode sprite_node = ca.talvetec.xml.Xml.Load(data);
                    if ( sprite_node != null )
                    {
                        sprite.Import(sprite_node);
                    }
                }
            }

            object texture = resource.GetValue(node.GetAttributeValue("texture"));
            // Any value that is not a Texture2D, including a missing one, makes the whole load
            // return null.
            if ( texture != null && texture is Texture2D )
            {
                sprite.Texture = ( Texture2D )texture;
            }
            else
            {
                return null;
            }

            sprite.SetFrame(node.GetAttributeValueInt("frame"));

            sprite.Position.X = (float)node.GetAttributeValueDouble("x");
            sprite.Position.Y = (float)node.GetAttributeValueDouble("y");

            XmlItem item;
            XmlItem r = node.GetAttribute("r");
            XmlItem g = node.GetAttribute("g");
            XmlItem b = node.GetAttribute("b");
            XmlItem a = node.GetAttribute("a");
            // Missing channels default to 1, so a node with no r, g, b or a gives opaque white.
            Microsoft.Xna.Framework.Vector4 c = new Microsoft.Xna.Framework.Vector4(r != null ? (float)r.ValueDouble : 1, g != null ? (float)g.ValueDouble : 1, b != null ? (float)b.ValueDouble : 1, a != null ? (float)a.ValueDouble : 1);
            sprite.Colour = Microsoft.Xna.Framework.Color.FromNonPremultiplied(c);
            sprite.Rotation = (float)node.GetAttributeValueDouble("angle");

            // An absent sx or sy sets that scale to 1 rather than keeping the sprite's existing
            // value.
            if ( ( item=node.GetAttribute("sx") ) != null )
            {
                sprite.Scale.X = ( float )item.ValueDouble;
            }
            else
            {
                sprite.Scale.X = 1;
            }

            if ( ( item=node.GetAttribute("sy") ) != null )
            {
                sprite.Scale.Y = ( float )item.ValueDouble;
            }
            else
            {
                sprite.Scale.Y = 1;
            }

            return sprite;
        }
    }
}
