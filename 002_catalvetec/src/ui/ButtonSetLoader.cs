using System;
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.utility;
using ca.talvetec.xna;
using ca.talvetec.xml;
using ca.talvetec.xna.controls;
using ca.talvetec.data;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up a button set.<br/>
	/// DEPRECATED - Use ButtonLoader instead and add state(first entry is focus, second is press), then a text element that's optional.
	/// </summary>
	/// <note>DEPRECATED</note>
	[Obsolete("Use ButtonLoader instead.")]
	public static class ButtonSetLoader
	{
		/// <summary>Load up a button set from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized XnaButtonSet.</returns>
		public static XnaButtonSet Load(XmlNode node, DataObject resource)
		{
			XnaButtonSet button = new XnaButtonSet();
			
			button.Text = node.GetAttributeValueXmlEncode("text");
			
			object obj = resource.GetValue(node.GetAttributeValue("sprite"));
			if (obj != null && obj is XnaSprite)
			{
				button.Sprite = new XnaSprite((XnaSprite)obj);
			}
			
			return button;
		}
		
	}
}
