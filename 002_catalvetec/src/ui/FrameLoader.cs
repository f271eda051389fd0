using Microsoft.Xna.Framework;

using ca.talvetec.utility;
using ca.talvetec.xna;
using ca.talvetec.xml;
using ca.talvetec.xna.controls;
using ca.talvetec.data;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up a frame.
	/// </summary>
	public static class FrameLoader
	{
		/// <summary>Load up a frame from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized frame.</returns>
		public static XnaFrame Load(XmlNode node, DataObject resource)
		{
			XnaFrame frame = new XnaFrame();
			object obj = resource.GetValue(node.GetAttributeValue("font"));
			if (obj != null && obj is XnaBitmapFont)
			{
				frame.Font = new XnaBitmapFont((XnaBitmapFont)obj);
			}
			frame.Text = node.GetAttributeValueXmlEncode("text");
            frame.Align = (ca.talvetec.xna.XnaTextRenderer.TextAlign)node.GetAttributeValueEnum("align", typeof(ca.talvetec.xna.XnaTextRenderer.TextAlign), ca.talvetec.xna.XnaTextRenderer.TextAlign.Start);
            frame.VAlign = (ca.talvetec.xna.XnaTextRenderer.TextVAlign)node.GetAttributeValueEnum("valign", typeof(ca.talvetec.xna.XnaTextRenderer.TextVAlign), ca.talvetec.xna.XnaTextRenderer.TextVAlign.Top);
			frame.LineSpacing = node.GetAttributeValueFloat("spacing");
			return frame;
		}
		
	}
}
