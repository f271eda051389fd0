/*
 * Builds an XnaLabel from an XML node, using a font looked up by name in the resource DataObject
 * and returning null when it is not an XnaBitmapFont. The label gets a new XnaBitmapFont built
 * from that resource font, and optional attributes then set its text, spacing, password masking,
 * alignment, scale and colour.
 */
using System;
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
    public static class LabelLoader
    {
        public static XnaLabel Load(XmlNode node, DataObject resource)
        {
            object font = resource.GetValue(node.GetAttributeValue("font"));
            if (font != null && font is XnaBitmapFont)
            {
                XnaLabel label = new XnaLabel();
                // Kern, colour and the other settings below go to the font object built here, not
                // to the resource object looked up above.
                label.Font = new XnaBitmapFont((XnaBitmapFont)font);
                label.Text = node.GetAttributeValue("text");
                if (label.Text != null)
                {
                    // handle linebreaks
                    label.Text = label.Text.Replace("\\n", "\n");
                }
                XmlItem attrib = node.GetAttribute("kern");
                if (attrib != null)
                {
                    label.Font.Kern = (float)attrib.ValueDouble;
                }
                attrib = node.GetAttribute("lead");
                if (attrib != null)
                {
                    label.Font.Lead = (float)attrib.ValueDouble;
                }
                attrib = node.GetAttribute("pass");
                if (attrib != null)
                {
                    label.Font.Passworded = attrib.ValueBool;
                }
                attrib = node.GetAttribute("passChr");
                // Only the first character of passChr is used; an empty value keeps the current
                // character.
                if (attrib != null && attrib.Value != null && attrib.Value.Length > 0)
                {
                    label.Font.PasswordChr = attrib.Value[0];
                }
                attrib = node.GetAttribute("ha");
                if (attrib != null)
                {
                    // Alignment values are integers passed to the font unchanged.
                    label.Font.TextHorizontalAlignment = attrib.ValueInt;
                }
                attrib = node.GetAttribute("va");
                if (attrib != null)
                {
                    label.Font.TextVerticalAlignment = attrib.ValueInt;
                }
                attrib = node.GetAttribute("sx");
                if (attrib != null)
                {
                    // Scale is set per axis, so sx alone changes only the horizontal scale.
                    label.Font.FontScale.x = attrib.ValueDouble;
                }
                attrib = node.GetAttribute("sy");
                if (attrib != null)
                {
                    label.Font.FontScale.y = attrib.ValueDouble;
                }
                attrib = node.GetAttribute("r");
                if (attrib != null)
                {
                    // Colour channels are fractions scaled to bytes and truncated, as in
                    // ImageLoader: 0.5 gives 127.
                    label.Font.Colour.R = (byte)(attrib.ValueDouble * 255);
                }
                attrib = node.GetAttribute("g");
                if (attrib != null)
                {
                    label.Font.Colour.G = (byte)(attrib.ValueDouble * 255);
                }
                attrib = node.GetAttribute("b");
                if (attrib != null)
                {
                    label.Font.Colour.B = (byte)(attrib.ValueDouble * 255);
                }
                return label;
            }
            return null;
        }
    }
}
