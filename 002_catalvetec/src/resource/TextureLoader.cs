using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.mvc.model;
using ca.talvetec.io;
using ca.talvetec.data;

namespace ca.talvetec.resource
{	
	/// <summary>
	/// A helper class to load a texture resource.
	/// </summary>
	public static class TextureLoader
	{
		/// <summary>Load a texture from a provided XNB Texture2D resource.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized Texture2D.</returns>
		public static Texture2D Load(XmlNode node, DataObject resource)
		{
			// Load texture from a file using stream.
			String file = node.GetAttributeValue("file");
            if (file != null && file.Length > 0)
            {
                Stream stream = StreamLoader.Open(file);
                if (stream != null)
                {
                    try 
                    {
                        return Texture2D.FromStream(
						        AppModel.Instance.Interface.Graphics.GraphicsDevice,
						        stream);
					} 
                    catch 
                    {
						// I don't see a way to prevent this from happening.
					}
                }
			}
			
			return null;
		}
		
	}
}
