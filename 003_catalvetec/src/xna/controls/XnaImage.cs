/*
 * Draws a sprite at the image's absolute position with its origin, z rotation and inherited
 * opacity, optionally stretching it to the element's size. SetSprite builds a new XnaSprite from
 * the given one and sizes the element to the sprite's texture.
 */
using ca.talvetec.math;
using ca.talvetec.resource;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Image = ca.talvetec.xna.ui.Image;
using Point = ca.talvetec.math.Point;

namespace ca.talvetec.xna.controls
{
    public class XnaImage : Image, IXnaControl
    {
        private SpriteBatch mRenderer;
        private Point mAbsolutePoint;

        public XnaSprite Sprite;

        public XnaImage()
        {
            mAbsolutePoint = new Point();
        }

        public override void Update()
        {
            if (Visible && Opacity > 0)
            {
                mAbsolutePoint.x = mAbsolutePoint.y = 0;
                GetAbsolutePosition(ref mAbsolutePoint);

                Sprite.Position.X = (float)mAbsolutePoint.x;
                Sprite.Position.Y = (float)mAbsolutePoint.y;
                Sprite.Origin.X = (float)Origin.x;
                Sprite.Origin.Y = (float)Origin.y;
                Sprite.Rotation = (float)Rotation.z;

                // Stretch uses the current frame's size, falling back to the whole texture, so a
                // 64-pixel frame in a 128-wide element scales by 2; without Stretch, or with a
                // zero size, the sprite's existing scale is left as it is.
                if (Stretch && Size.x > 0 && Size.y > 0)
                {
                    SpriteFrame frame = Sprite.GetFrame(Sprite.GetCurrentFrame());
                    Sprite.Scale.X = (float)Size.x / (float)(frame != null ? frame.Width : Sprite.Texture.Width);
                    Sprite.Scale.Y = (float)Size.y / (float)(frame != null ? frame.Height : Sprite.Texture.Height);
                }

                Sprite.Colour.A = (byte)(GetAbsoluteOpacity() * 255);

                Sprite.Draw(mRenderer);
            }
        }

        public void SetRenderer(SpriteBatch spriteBatch)
        {
            mRenderer = spriteBatch;
        }

        public void SetSprite(XnaSprite sprite)
        {
            // The element is sized to the full texture, not to a single frame.
            Sprite = new XnaSprite(sprite);
            if (Sprite.Texture != null)
            {
                SetSize(sprite.Texture.Width, sprite.Texture.Height);
            }
        }
    }
}
