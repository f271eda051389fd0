/*
 * Draws a sprite with its current source rectangle, colour, rotation, origin and scale, at layer
 * depth 0.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna
{
    public class XnaSpriteFont : XnaSprite
    {
        public String Text;

        public XnaSpriteFont() { }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Texture, Position, mSpriteRect, Colour, Rotation, Origin, Scale, SpriteEffects.None, 0);
        }
    }
}
