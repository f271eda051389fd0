using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.utility;
using ca.talvetec.xml;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.controls;
using ca.talvetec.animation;
using ca.talvetec.data;
using ca.talvetec.xna.collision;

namespace ca.talvetec.ui
{	
	/// <summary>
	/// A helper class to load up a collision manager and its colliders.
	/// </summary>
	public static class CollisionLoader
	{
		/// <summary>Load up a collision manager from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <param name="element">The UI element.</param>
		/// <param name="OnUnknown">Unknown UI element to load.</param>
		/// <returns>An initialized CollisionManager.</returns>
		public static CollisionManager Load(XmlNode node, UIElement element, UILoaderWorker.OnUnknownDelegate OnUnknown)
		{
			return new CollisionManager();
		}
	}
}
