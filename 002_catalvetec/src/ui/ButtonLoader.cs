using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.utility;
using ca.talvetec.xna;
using ca.talvetec.xml;
using ca.talvetec.xna.controls;
using ca.talvetec.data;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up a button.
	/// </summary>
	public static class ButtonLoader
	{
		/// <summary>Load up a button from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized button.</returns>
		public static XnaButton Load(XmlNode node, DataObject resource)
		{
			XnaButton button = new XnaButton();
			
			object obj = resource.GetValue(node.GetAttributeValue("sprite"));
			if (obj != null && obj is XnaSprite)
			{
				button.Sprite = new XnaSprite((XnaSprite)obj);
			}
			
			obj = resource.GetValue(node.GetAttributeValue("font"));
			if (obj != null && obj is XnaBitmapFont)
			{
				button.Font = new XnaBitmapFont((XnaBitmapFont)obj);
				button.Text = node.GetAttributeValue("text");
				button.FontOffset.x = node.GetAttributeValueDouble("fontOffsetX");
				button.FontOffset.y = node.GetAttributeValueDouble("fontOffsetY");
				button.FontPressedOffset.x = node.GetAttributeValueDouble("fontPressedOffsetX");
				button.FontPressedOffset.y = node.GetAttributeValueDouble("fontPressedOffsetY");
			}
			
			return button;
		}
		
	}
}
