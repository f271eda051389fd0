/*
 * Draws the label's text with a bitmap font at its absolute position, inside a box the size of the
 * element and with inherited opacity as alpha; nothing is drawn without a Font and SpriteBatch, or
 * while hidden or transparent.
 */
using ca.talvetec.math;
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.xna.ui;

namespace ca.talvetec.xna.controls
{
    public class XnaLabel : Label, IXnaControl
    {
        public XnaBitmapFont Font;

        private SpriteBatch mRenderer;

        public override void Update()
        {
            if (Font != null && mRenderer != null && Visible && Opacity > 0)
            {
                Point positionAbsolute = new Point();
                GetAbsolutePosition(ref positionAbsolute);

                Font.Position.X = (float)positionAbsolute.x;
                Font.Position.Y = (float)positionAbsolute.y;

                // Alignment is left as configured on Font, unlike XnaButton, which forces
                // centring.
                Font.TextAreaWidth = Size.x;
                Font.TextAreaHeight = Size.y;

                Font.Colour.A = (byte)(GetAbsoluteOpacity() * 255);

                Font.Text = Text;
                Font.Draw(mRenderer);
            }
        }

        public void SetRenderer(SpriteBatch spriteBatch)
        {
            mRenderer = spriteBatch;
        }
    }
}
