using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.utility;
using ca.talvetec.xna;
using ca.talvetec.xml;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.controls;
using ca.talvetec.data;

namespace ca.talvetec.ui
{
	/// <summary>
	/// A helper class to load up a panel.
	/// </summary>
	public static class PanelLoader
	{
		/// <summary>Load up a panel from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized panel.  *DO NOT* add child objects here.</returns>
		public static XnaPanel Load(XmlNode node, DataObject resource)
		{
			XnaPanel panel = new XnaPanel();

			object obj = resource.GetValue(node.GetAttributeValue("texture"));
			if (obj != null && obj is XnaTexture)
			{
				panel.Texture = new XnaTexture((XnaTexture)obj);
			}

			return panel;
		}
	}
}
