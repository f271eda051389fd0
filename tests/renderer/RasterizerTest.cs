namespace ca.talvetec.tests.renderer
{
    using System;
    using System.Collections.Generic;
    using ca.talvetec.math;
    using ca.talvetec.renderer;
    using ca.talvetec.renderer.rasterizer;
    using ca.talvetec.renderer.shape.primitives;
    using ca.talvetec.renderer.texture;
    using ca.talvetec.resource;
    using Xunit;

    public class RasterizerTest
    {
        private static Rasterizer CreateRasterizer()
        {
            // Identity projection: x and y from -1 to 1 cover the frame buffer, and the eye at the
            // origin looks along +z.
            Rasterizer rasterizer = new Rasterizer();
            rasterizer.Init(20, 20);
            rasterizer.Projection.SetIdentity();
            rasterizer.ModelView.Translate(0, 0, 1);
            rasterizer.ViewPort = new Point(0, 0, 20, 20);
            rasterizer.ClearColourBuffer(0);
            rasterizer.ClearDepthBuffer();
            return rasterizer;
        }

        [Fact]
        public void RendersAMeshIntoTheFrameBuffer()
        {
            Rasterizer rasterizer = CreateRasterizer();
            Cube cube = new Cube(0.5, 0.5, 0.5);

            int drawn = rasterizer.Render(cube);

            // Only the face nearest the eye is drawn, at depth 0.5.
            Assert.Equal(2, drawn);
            Assert.Equal(0.5, rasterizer.DepthBuffer[10 * 20 + 10], 6);
            // The material's diffuse 0.8 grey fills columns and rows 5 to 14 (x and y -0.5 to 0.5).
            int[] pixels = rasterizer.FrameBuffer.Pixels;
            Assert.Equal(unchecked((int)0xFFCCCCCC), pixels[5 * 20 + 5]);
            Assert.Equal(unchecked((int)0xFFCCCCCC), pixels[14 * 20 + 14]);
            Assert.Equal(100, Array.FindAll(pixels, pixel => pixel != 0).Length);
        }

        [Fact]
        public void AddsEachLightsDiffuseOnce()
        {
            Rasterizer rasterizer = CreateRasterizer();
            // The rectangle is wound to face +z, away from the eye; its normals face the lights.
            rasterizer.EnableBackfaceCulling = false;
            Rectangle rectangle = new Rectangle(0.5, 0.5);
            rectangle.Material.Diffuse = new Point(1, 0.4, 0.2);
            rasterizer.Light = new List<Light>();
            for (int i = 0; i < 2; i++)
            {
                Light light = new Light();
                light.Position = new Point(0, 0, -1000);
                light.Colour = new Point(0.6, 0.6, 0.6);
                rasterizer.Light.Add(light);
            }

            rasterizer.Render(rectangle);

            // 0.6 + 0.6 of (1, 0.4, 0.2): red clamped to 1, green 0.48, blue 0.24.
            Assert.Equal(unchecked((int)0xFFFF7A3D), rasterizer.FrameBuffer.Pixels[10 * 20 + 10]);
        }

        [Fact]
        public void SpansCutAtTheEdgesKeepTheirDepth()
        {
            for (int pass = 0; pass < 2; pass++)
            {
                Rasterizer rasterizer = CreateRasterizer();
                rasterizer.EnableBackfaceCulling = false;
                // twice the buffer's width, turned about y: depth runs from 0 to 2 across it
                Rectangle rectangle = new Rectangle(2, 0.5);
                rectangle.SetRotation(0, 30, 0);
                ImageTexture texture = new ImageTexture();
                texture.Image.Add(new Image());
                texture.Image[0].Create(1, 1);
                rectangle.Material.Texture = texture;

                if (pass == 0)
                    rasterizer.Render(rectangle);
                else
                    rasterizer.RenderSimple(rectangle);

                // the middle of the row lies on the rectangle's centre, at depth 1
                Assert.Equal(1.0, rasterizer.DepthBuffer[10 * 20 + 10], 1);
                Assert.Equal(2.0, rasterizer.DepthBuffer[10 * 20] + rasterizer.DepthBuffer[10 * 20 + 19], 1);
            }
        }

        [Fact]
        public void RendersAnImageTexture()
        {
            Rasterizer rasterizer = CreateRasterizer();
            rasterizer.EnableBackfaceCulling = false;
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
