using Microsoft.Xna.Framework;

using ca.talvetec.utility;
using ca.talvetec.xml;
using ca.talvetec.xna.ui;
using ca.talvetec.data;
using ca.talvetec.animation;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up a storyboard.
	/// </summary>
	public static class StoryboardLoader
	{
		/// <summary>Load up a storyboard from XML node, which bind to the provided UI element.</summary>
		/// <param name="node">The XML node.</param>
		/// <param name="element">The UI element.</param>
		/// <returns>An initialized Storyboard.</returns>
		public static Storyboard Load(XmlNode node, UIElement element)
		{
			Storyboard storyboard = new Storyboard();
			storyboard.Name = node.GetAttributeValue("name");
			storyboard.Target = element;
			storyboard.Repeat = node.GetAttributeValue("repeat");
			for (int i = 0; i < node.NumChildren; i++)
			{
				XmlNode child = node.GetChild(i);
				if (child.Name == "animation")
				{
					uint delay = child.GetAttributeValueUInt("delay");
					byte fade = child.GetAttributeValueByte("fade");
					string effect = child.GetAttributeValue("effect");
					
					foreach (XmlNode grandChild in child.Children)
					{
						switch (grandChild.Name)
						{
                            // This does very little, just copy everything with same type.
							case "translate":
								storyboard.AddAnimation(
									new TimedTranslateAnimation(
									    delay,
									    new Vector2f(grandChild.GetAttributeValueFloat("fromX"), grandChild.GetAttributeValueFloat("fromY")),
									    new Vector2f(grandChild.GetAttributeValueFloat("toX"), grandChild.GetAttributeValueFloat("toY")),
									    grandChild.GetAttributeValueUInt("values"),
									    grandChild.GetAttributeValueUInt("duration"),
										grandChild.GetAttributeValueUInt("hold"),
									    EffectManager.Instance.Get(effect),
									    fade));
								break;
							case "rotate":
								storyboard.AddAnimation(
									new TimedRotateAnimation(
									    delay,
									    grandChild.GetAttributeValueFloat("from"),
									    grandChild.GetAttributeValueFloat("to"),
									    grandChild.GetAttributeValueUInt("values"),
									    grandChild.GetAttributeValueUInt("duration"),
										grandChild.GetAttributeValueUInt("hold"),
									    EffectManager.Instance.Get(effect),
									    fade));
								break;
							case "scale":
								storyboard.AddAnimation(
									new TimedScaleAnimation(
									    delay,
									    new Vector2f(grandChild.GetAttributeValueFloat("fromX"), grandChild.GetAttributeValueFloat("fromY")),
									    new Vector2f(grandChild.GetAttributeValueFloat("toX"), grandChild.GetAttributeValueFloat("toY")),
									    grandChild.GetAttributeValueUInt("values"),
									    grandChild.GetAttributeValueUInt("duration"),
										grandChild.GetAttributeValueUInt("hold"),
									    EffectManager.Instance.Get(effect),
									    fade));
								break;
							case "colour":
								storyboard.AddAnimation(
									new TimedColorAnimation(
									    delay,
									    new XnaColor(grandChild.GetAttributeValueDouble("fromR"), grandChild.GetAttributeValueDouble("fromG"), grandChild.GetAttributeValueDouble("fromB"), grandChild.GetAttributeValueDouble("fromA")),
									    new XnaColor(grandChild.GetAttributeValueDouble("toR"), grandChild.GetAttributeValueDouble("toG"), grandChild.GetAttributeValueDouble("toB"), grandChild.GetAttributeValueDouble("toA")),
									    grandChild.GetAttributeValueUInt("values"),
									    grandChild.GetAttributeValueUInt("duration"),
										grandChild.GetAttributeValueUInt("hold"),
									    EffectManager.Instance.Get(effect),
									    fade));
								break;
							case "alpha":
								storyboard.AddAnimation(
									new TimedAlphaAnimation(
									    delay,
									    grandChild.GetAttributeValueDouble("from"),
									    grandChild.GetAttributeValueDouble("to"),
									    grandChild.GetAttributeValueUInt("values"),
									    grandChild.GetAttributeValueUInt("duration"),
										grandChild.GetAttributeValueUInt("hold"),
									    EffectManager.Instance.Get(effect),
									    fade));
								break;
						}
					}
				}
			}
			
			return storyboard;
		}
	}
}
