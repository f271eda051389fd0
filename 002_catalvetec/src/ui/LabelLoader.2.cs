using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.utility;
using ca.talvetec.xna;
using ca.talvetec.xml;
using ca.talvetec.xna.controls;
using ca.talvetec.data;
using Microsoft.Xna.Framework;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up a label.
	/// </summary>
	public static class LabelLoader
	{
		/// <summary>Load up a label from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized label.</returns>
		public static XnaLabel Load(XmlNode node, DataObject resource)
		{
			XnaLabel label = new XnaLabel();
			
			object obj = resource.GetValue(node.GetAttributeValue("font"));
			if (obj != null && obj is XnaBitmapFont)
			{
				label.Font = new XnaBitmapFont((XnaBitmapFont)obj);
			}
			
			label.Text = node.GetAttributeValue("text");
            label.WrappedText = node.GetAttributeValue("wrappedText");
			label.Align = (XnaTextRenderer.TextAlign)node.GetAttributeValueEnum("align", typeof(XnaTextRenderer.TextAlign), XnaTextRenderer.TextAlign.Start);
			label.VAlign = (XnaTextRenderer.TextVAlign)node.GetAttributeValueEnum("valign", typeof(XnaTextRenderer.TextVAlign), XnaTextRenderer.TextVAlign.Top);
			
			double r = node.GetAttributeValueDouble("r");
			double g = node.GetAttributeValueDouble("g");
			double b = node.GetAttributeValueDouble("b");
			
			label.Color = new XnaColor(r, g, b, 1.0);
			
			return label;
		}
		
	}
}
