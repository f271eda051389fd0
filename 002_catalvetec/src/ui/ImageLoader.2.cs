using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.utility;
using ca.talvetec.xna;
using ca.talvetec.xml;
using ca.talvetec.xna.controls;
using ca.talvetec.data;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up an image.
	/// </summary>
	public static class ImageLoader
	{
		/// <summary>Load up an image from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized image.</returns>
		public static XnaImage Load(XmlNode node, DataObject resource)
		{
			XnaImage image = new XnaImage();
					
			object obj = resource.GetValue(node.GetAttributeValue("sprite"));
			if (obj != null && obj is XnaSprite)
			{
				image.Sprite = new XnaSprite((XnaSprite)obj);
			}
			
			return image;
		}
		
	}
}
