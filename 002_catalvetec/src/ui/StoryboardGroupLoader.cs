using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.utility;
using ca.talvetec.xna;
using ca.talvetec.xml;
using ca.talvetec.xna.controls;
using ca.talvetec.xna.ui;
using ca.talvetec.animation;
using ca.talvetec.data;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up storyboard group.
	/// </summary>
	public static class StoryboardGroupLoader
	{
		/// <summary>Load up a storyboard group from XML node, which bind to the provided UI element.</summary>
		/// <param name="node">The XML node.</param>
		/// <param name="element">The UI element.</param>
		/// <returns>An initialized StoryboardGroup.</returns>
		public static StoryboardGroup Load(XmlNode node, Panel element)
		{
			StoryboardGroup group = new StoryboardGroup();
			group.Name = node.GetAttributeValue("name");
			for (int i = 0; i < node.NumChildren; i++)
			{
				XmlNode child = node.GetChild(i);
				if (child.Name == "storyboard")
				{
                    group.AddStoryboard(StoryboardLoader.Load(child, element));
				}
			}
			
			return group;
		}
	}
}
