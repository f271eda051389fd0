/*
 * The drawable panel at the top of a scene's UI tree. Draw opens the SpriteBatch once and lets
 * Update walk the whole tree, so every visible child control draws itself into the same batch.
 * Immediate mode keeps the sampler state a control sets (XnaFrame) for its own draws.
 */
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.xna.ui;

namespace ca.talvetec.xna.controls
{
    public class XnaPanel : Panel, IXnaControl
    {
        private SpriteBatch mRenderer;

        public XnaPanel()
        {
        }

        public void Draw()
        {
            if (mRenderer != null && Visible && Opacity > 0)
            {
                mRenderer.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                Update();
                mRenderer.End();
            }
        }

        public void SetRenderer(SpriteBatch spriteBatch)
        {
            mRenderer = spriteBatch;
        }
    }
}
