/*
 * Builds an XnaBitmapFont from an XML node, finding its source sprite in the resource DataObject
 * by the node's sprite attribute. If that lookup yields null, the loader returns null and reads
 * nothing else. Otherwise it reads text, kerning, leading, password masking, alignment, scale,
 * position, text area and colour from attributes.
 */
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;
using ca.talvetec.renderer.shape;
using ca.talvetec.xna.ui;

namespace ca.talvetec.resource
{
    public static class BitmapFontLoader
    {
        public static XnaBitmapFont Load(XmlNode node, DataObject resource)
        {
            // The direct cast throws if the stored value exists but is not an XnaSprite; only a
            // missing value leads to the null return.
            XnaSprite source = ( XnaSprite )resource.GetValue(node.GetAttributeValue("sprite"));
            if ( source != null )
            {
                XnaBitmapFont bitmap = new XnaBitmapFont(source);

                bitmap.SetText(node.GetAttributeValue("text"));
                bitmap.Kern = (float)node.GetAttributeValueDouble("kern");
                bitmap.Lead = (float)node.GetAttributeValueDouble("lead");
                bitmap.Passworded = node.GetAttributeValueBool("pass");
                XmlItem item = node.GetAttribute("passChr");
                // Only the first character of passChr is used; an empty or absent attribute leaves
                // PasswordChr as the font set it.
                if ( item != null && item.Value != null && item.Value.Length > 0 )
                {
                    bitmap.PasswordChr = item.Value[0];
                }
                bitmap.TextHorizontalAlignment = node.GetAttributeValueInt("ha");
                bitmap.TextVerticalAlignment = node.GetAttributeValueInt("va");

                // FontScale components are overwritten only when sx or sy is present, so a missing
                // one keeps the font's own value.
                item = node.GetAttribute("sx");
                if ( item != null )
                {
                    bitmap.FontScale.x = item.ValueDouble;
                }

                item = node.GetAttribute("sy");
                if ( item != null )
                {
                    bitmap.FontScale.y = item.ValueDouble;
                }

                bitmap.Position.X = (float)node.GetAttributeValueDouble("x");
                bitmap.Position.Y = (float)node.GetAttributeValueDouble("y");
                bitmap.TextAreaWidth = node.GetAttributeValueDouble("w");
                bitmap.TextAreaHeight = node.GetAttributeValueDouble("h");

                XmlItem r = node.GetAttribute("r");
                XmlItem g = node.GetAttribute("g");
                XmlItem b = node.GetAttribute("b");
                XmlItem a = node.GetAttribute("a");
                // Each missing channel defaults to 1, so a node with only r=0.5 gives half red
                // with full green, blue and alpha; FromNonPremultiplied then multiplies the colour
                // by alpha.
                Microsoft.Xna.Framework.Vector4 c = new Microsoft.Xna.Framework.Vector4(r != null ? (float)r.ValueDouble : 1, g != null ? (float)g.ValueDouble : 1, b != null ? (float)b.ValueDouble : 1, a != null ? (float)a.ValueDouble : 1);
                bitmap.Colour = Microsoft.Xna.Framework.Color.FromNonPremultiplied(c);

                return bitmap;
            }
            else
            {
                return null;
            }
        }
    }
}
