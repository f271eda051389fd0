/*
 * Bundles blend, depth-stencil, rasterizer and first-sampler states, defaulting to alpha blending,
 * default depth testing, clockwise culling and linear wrapping; Update applies all four to a
 * GraphicsDevice.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna
{
    public class XnaRenderState
    {
        public BlendState Blend;
        public DepthStencilState DepthStencil;
        public RasterizerState Rasterizer;

        public SamplerState Sampler0;

        public XnaRenderState()
        {
            Blend = BlendState.AlphaBlend;
            DepthStencil = DepthStencilState.Default;
            Rasterizer = RasterizerState.CullClockwise;

            Sampler0 = SamplerState.LinearWrap;
        }

        public void Update(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.BlendState = Blend;
            graphicsDevice.DepthStencilState = DepthStencil;
            graphicsDevice.RasterizerState = Rasterizer;

            // Only sampler slot 0 is set; other slots keep the device's current state.
            graphicsDevice.SamplerStates[0] = Sampler0;
        }
    }
}
