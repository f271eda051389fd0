/*
 * Draws a progress bar by stretching a sprite over the control on each Update, with one axis
 * scaled by the progress value. SetRenderer and SetSprite must both be called before Update, which
 * uses the sprite batch and the sprite they set.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.math;
using ca.talvetec.xna.ui;

namespace ca.talvetec.xna.controls
{
    public class XnaProgress : Progress, IXnaControl
    {
        private SpriteBatch mRenderer;

        private Point mAbsolutePoint;

        public XnaSprite Sprite;

        public XnaProgress()
            : base()
        {
            mAbsolutePoint = new Point();
        }

        public override void Update()
        {
            if (!Visible || Opacity <= 0) return;

            // The reused point is zeroed before being passed by ref, so each frame starts from the
            // origin.
            mAbsolutePoint.x = mAbsolutePoint.y = 0;
            GetAbsolutePosition(ref mAbsolutePoint);

            Sprite.Position.X = (float)mAbsolutePoint.x;
            Sprite.Position.Y = (float)mAbsolutePoint.y;

            // A texture taller than it is wide fills horizontally: progress 0.5 on a control 200
            // wide with a texture 100 wide gives an X scale of 1.
            if (Sprite.Texture.Height > Sprite.Texture.Width)
            {
                Sprite.Scale.X = (float)GetProgress() * (float)Size.x / (float)Sprite.Texture.Width;
                Sprite.Scale.Y = ((float)Size.y / (float)Sprite.Texture.Height);
            }
            else
            {
                Sprite.Scale.X = ((float)Size.x / (float)Sprite.Texture.Width);
                Sprite.Scale.Y = (float)GetProgress() * (float)Size.y / (float)Sprite.Texture.Height;
            }

            Sprite.Colour.A = (byte)(GetAbsoluteOpacity() * 255);
            Sprite.Draw(mRenderer);
        }

        public void SetRenderer(SpriteBatch spriteBatch)
        {
            mRenderer = spriteBatch;
        }

        public void SetSprite(XnaSprite sprite)
        {
            Sprite = new XnaSprite(sprite);

            if (Sprite.Texture != null)
            SetSize(sprite.Texture.Width, sprite.Texture.Height);
        }
    }
}
