/*
 * Creates a SoundEffect from the file named in the node's "file" attribute, returning null when
 * the attribute is empty, the stream cannot be opened, or decoding throws.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;
using ca.talvetec.renderer.shape;

namespace ca.talvetec.resource
{
    public static class SoundLoader
    {
        public static SoundEffect Load(XmlNode node, DataObject resource)
        {
            string file = node.GetAttributeValue("file");
            if ( file != null && file.Length > 0 )
            {
                Stream stream = ca.talvetec.io.StreamLoader.Open(file);
                if ( stream != null )
                {
                    // SoundEffect.FromStream reads PCM WAV data; a stream it cannot read throws,
                    // and that is turned into a null result here.
                    try
                    {
                        return SoundEffect.FromStream(stream);
                    }
                    catch { }
                }
            }

            return null;
        }
    }
}
