/*
 * Draws a button in each Update. The sprite frame follows the button's state and is scaled to the
 * button size, and the bitmap-font text is centred in the same box and shifted while pressed.
 * Nothing is drawn until SetRenderer provides a SpriteBatch, or while the button is hidden or
 * fully transparent.
 */
using System;
using ca.talvetec.math;
using ca.talvetec.resource;
using ca.talvetec.xna.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Button = ca.talvetec.xna.ui.Button;
using Point = ca.talvetec.math.Point;

namespace ca.talvetec.xna.controls
{
    public class XnaButton : Button, IXnaControl
    {
        public XnaSprite Sprite;
        public XnaBitmapFont Font;

        private SpriteBatch mRenderer;
        private Point mAbsolutePoint;

        public String Text;
        public Point FontOffset;
        public Point FontPressedOffset;

        public XnaButton()
        {
            mAbsolutePoint = new Point();
            FontOffset = new Point();
            FontPressedOffset = new Point();
        }

        public override void Update()
        {
            if (mRenderer != null && Visible && Opacity > 0)
            {
                // The reused point is zeroed before GetAbsolutePosition fills it through ref.
                mAbsolutePoint.x = mAbsolutePoint.y = 0;
                GetAbsolutePosition(ref mAbsolutePoint);
                // Absolute opacity maps to the alpha byte, e.g. 0.5 gives 127.
                byte opacity = (byte)(GetAbsoluteOpacity() * 255);

                if (Sprite != null)
                {
                    // Frames are indexed by state: Normal 0, Hover 1, Pressed 2, Disabled 3.
                    Sprite.SetFrame((int)CurrentState);
                    SpriteFrame frame = Sprite.GetFrame(Sprite.GetCurrentFrame());
                    
                    if (frame != null)
                    {
                        // A size of 0 keeps native scale; a size of 200 over a 100-pixel frame
                        // gives scale 2.
                        Sprite.Scale.X = Size.x != 0 ? (float)Size.x / (float)frame.Width : 1;
                        Sprite.Scale.Y = Size.y != 0 ? (float)Size.y / (float)frame.Height : 1;
                    }

                    Sprite.Position.X = (float)mAbsolutePoint.x;
                    Sprite.Position.Y = (float)mAbsolutePoint.y;

                    Sprite.Colour.A = opacity;

                    Sprite.Draw(mRenderer);
                }

                if (Font != null)
                {
                    Font.Position.X = (float)mAbsolutePoint.x + (float)FontOffset.x;
                    Font.Position.Y = (float)mAbsolutePoint.y + (float)FontOffset.y;

                    // The pressed offset is added on top of FontOffset.
                    if (CurrentState == State.Pressed)
                    {
                        Font.Position.X += (float)FontPressedOffset.x;
                        Font.Position.Y += (float)FontPressedOffset.y;
                    }

                    // The text box matches the button size, and alignment is forced to centre on
                    // every draw, overriding any value set on Font.
                    Font.TextAreaWidth = Size.x;
                    Font.TextAreaHeight = Size.y;

                    Font.TextHorizontalAlignment = (int)HorizontalAlignment.Centre;
                    Font.TextVerticalAlignment = (int)VerticalAlignment.Centre;

                    Font.Colour.A = opacity;

                    Font.Text = Text;
                    Font.Draw(mRenderer);
                }
            }
        }

        public void SetRenderer(SpriteBatch spriteBatch)
        {
            mRenderer = spriteBatch;
        }
    }
}
