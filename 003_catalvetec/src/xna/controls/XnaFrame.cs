/*
 * Draws a resizable frame as eight sprite pieces: three across the top, two sides and three across
 * the bottom, with the centre left empty. The pieces are the sprite frames Frame to Frame + 7, and
 * the corner size comes from frame 0. The middle pieces are stretched so that the whole frame
 * fills Size. SetRenderer must be called before Update, which draws at once.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.xna.ui;
using ca.talvetec.renderer.shape;
using ca.talvetec.resource;

namespace ca.talvetec.xna.controls
{
    public class XnaFrame : Frame, IXnaControl
    {
        private SpriteBatch mRenderer;
        private SamplerState mSamplerState;
        private ca.talvetec.math.Point mAbsolutePoint;

        public XnaSprite Sprite;
        public Int32 Frame;

        public XnaFrame()
        {
            mAbsolutePoint = new ca.talvetec.math.Point();

            // Point filtering stops stretched pieces from blending neighbouring pixels; Update
            // swaps this state in and restores the previous sampler afterwards.
            mSamplerState = new SamplerState();
            mSamplerState.Filter = TextureFilter.Point;
        }

        public override void Update()
        {
            if (Visible && Opacity > 0)
            {
                SamplerState sampler = mRenderer.GraphicsDevice.SamplerStates[0];
                mRenderer.GraphicsDevice.SamplerStates[0] = mSamplerState;

                // Reset because the point is reused across calls and filled through the ref
                // argument.
                mAbsolutePoint.x = 0;
                mAbsolutePoint.y = 0;
                GetAbsolutePosition(ref mAbsolutePoint);

                SpriteFrame frame = Sprite.GetFrame(0);

                // This is the space left between two corners: a Size of 100 by 60 with 16 by 16
                // corners gives fills of 68 and 28, so the pieces start at x, x+16 and x+84.
                float xFill = (int)Size.x - frame.Width * 2;
                float yFill = (int)Size.y - frame.Height * 2;

                float x = (float)mAbsolutePoint.x;
                float xMiddle = x + frame.Width;
                float xRight = xMiddle + xFill;

                float y = (float)mAbsolutePoint.y;
                float yMiddle = y + frame.Height;
                float yBottom = yMiddle + yFill;
                
                Sprite.Colour.A = (byte)(GetAbsoluteOpacity() * 255);
                
                Sprite.SetFrame(Frame);
                Sprite.Position.X = x;
                Sprite.Position.Y = y;
                Sprite.Draw(mRenderer);

                Sprite.SetFrame(Frame + 1);
                Sprite.Position.X = xMiddle;
                // Stretches the 16-pixel piece by 68/16 = 4.25 to cover the fill.
                Sprite.Scale.X = xFill / frame.Width;
                Sprite.Draw(mRenderer);

                Sprite.SetFrame(Frame + 2);
                Sprite.Position.X = xRight;
                // Scale and Position persist on the shared sprite, so each draw resets what the
                // previous one changed.
                Sprite.Scale.X = 1;
                Sprite.Draw(mRenderer);

                // A frame no taller than two corners draws no side pieces.
                if (yFill > 0)
                {
                    Sprite.SetFrame(Frame + 3);
                    Sprite.Position.X = x;
                    Sprite.Position.Y = yMiddle;
                    Sprite.Scale.Y = yFill / frame.Height;
                    Sprite.Draw(mRenderer);

                    Sprite.SetFrame(Frame + 4);
                    // Scale.Y still holds the side stretch, so the right piece matches the left
                    // one.
                    Sprite.Position.X = xRight;
                    Sprite.Draw(mRenderer);
                }

                Sprite.SetFrame(Frame + 5);
                Sprite.Position.X = x;
                Sprite.Position.Y = yBottom;
                Sprite.Scale.Y = 1;
                Sprite.Draw(mRenderer);

                Sprite.SetFrame(Frame + 6);
                Sprite.Position.X = xMiddle;
                Sprite.Scale.X = xFill / frame.Width;
                Sprite.Draw(mRenderer);

                Sprite.SetFrame(Frame + 7);
                Sprite.Position.X = xRight;
                Sprite.Scale.X = 1;
                Sprite.Draw(mRenderer);

                mRenderer.GraphicsDevice.SamplerStates[0] = sampler;
            }
        }

        public void SetRenderer(SpriteBatch spriteBatch)
        {
            mRenderer = spriteBatch;
        }

        public void SetSprite(XnaSprite sprite)
        {
            Sprite = new XnaSprite(sprite);

            if (Sprite.Texture != null)
            {
                // The frame takes the texture's full width and height as its own size.
                SetSize(sprite.Texture.Width, sprite.Texture.Height);
            }
        }
    }
}
