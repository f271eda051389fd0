/*
 * Draws every sprite, then every bitmap-font entry, through one shared SpriteBatch using immediate
 * sorting and non-premultiplied alpha, so items appear in list order with later ones on top.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna
{
	public class XnaSpriteManager
	{
		private SpriteBatch mSpriteBatch;
		
		public List<XnaSprite> SpriteList;
		public List<XnaBitmapFont> FontList;
		
		//---------------------------------------------------------
		
		public XnaSpriteManager(GraphicsDevice graphicsDevice)
		{
			mSpriteBatch = new SpriteBatch(graphicsDevice);
			SpriteList = new List<XnaSprite>();
			FontList = new List<XnaBitmapFont>();
		}
		
		//---------------------------------------------------------
		
		public void Draw()
		{
			// Skips Begin and End entirely when both lists are empty.
			if(SpriteList.Count > 0 || FontList.Count > 0)
			{
				mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
				
				int sprites_count = SpriteList.Count;
				for(int i = 0; i < sprites_count; i++)
					SpriteList[i].Draw(mSpriteBatch);
					
				sprites_count = FontList.Count;
				for(int i = 0; i < sprites_count; i++)
					FontList[i].Draw(mSpriteBatch);
				
				mSpriteBatch.End();
			}
		}
	}
}
