namespace ca.talvetec.tests.renderer
{
    using ca.talvetec.math;
    using ca.talvetec.renderer.rasterizer;
    using ca.talvetec.renderer.shape.primitives;
    using ca.talvetec.renderer.texture;
    using ca.talvetec.resource;
    using Xunit;

    public class RasterizerTest
    {
        private static Rasterizer CreateRasterizer()
        {
            // Identity projection: x and y from -1 to 1 cover the frame buffer.
            Rasterizer rasterizer = new Rasterizer();
            rasterizer.Init(20, 20);
            rasterizer.Projection.SetIdentity();
            rasterizer.ModelView.Translate(0, 0, 0.5);
            rasterizer.ViewPort = new Point(0, 0, 20, 20);
            rasterizer.ClearColourBuffer(0);
            rasterizer.ClearDepthBuffer();
            return rasterizer;
        }

        [Fact]
        public void RendersAMeshIntoTheFrameBuffer()
        {
            Rasterizer rasterizer = CreateRasterizer();
            Rectangle rectangle = new Rectangle(0.5, 0.5);

            int drawn = rasterizer.Render(rectangle);

            Assert.Equal(2, drawn);
            int[] pixels = rasterizer.FrameBuffer.Pixels;
            // The material's diffuse 0.8 grey fills the middle half of the buffer.
            Assert.Equal(unchecked((int)0xFFCCCCCC), pixels[10 * 20 + 10]);
            Assert.Equal(0, pixels[1 * 20 + 1]);
            Assert.Equal(0.5, rasterizer.DepthBuffer[10 * 20 + 10], 6);
        }

        [Fact]
        public void RendersAnImageTexture()
        {
            Rasterizer rasterizer = CreateRasterizer();
            Rectangle rectangle = new Rectangle(1, 1);
            Image image = new Image();
            image.Create(2, 2);
            for (int i = 0; i < 4; i++)
                image.SetPixel(i % 2, i / 2, unchecked((int)0xFF102030));
            ImageTexture texture = new ImageTexture();
            texture.Image.Add(image);
            rectangle.Material.Texture = texture;

            rasterizer.RenderSimple(rectangle);

            Assert.Equal(unchecked((int)0xFF102030), rasterizer.FrameBuffer.Pixels[10 * 20 + 10]);
        }
    }
}
