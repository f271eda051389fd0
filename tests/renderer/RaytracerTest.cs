/*
 * Renders a red sphere over a shadowing plane, with one light, on four threads and waits on the
 * finish event. The image is then written to BMP in memory and loaded back. The test checks the
 * centre pixel, the floor and sky colours, and the progress. It reruns the same raytracer with a
 * reflecting floor and requires every pixel to be opaque in both renders.
 */
namespace ca.talvetec.tests.renderer
{
    using System.IO;
    using System.Threading;
    using ca.talvetec.math;
    using ca.talvetec.renderer;
    using ca.talvetec.renderer.raytracer;
    using ca.talvetec.renderer.raytracer.primitives;
    using ca.talvetec.resource;
    using ca.talvetec.resource.files;
    using Xunit;

    public class RaytracerTest
    {
        [Fact]
        public void RendersASceneOnSeveralThreadsAndWritesItAsABmp()
        {
            // the README's example
            RayScene scene = new RayScene();
            scene.BackgroundColour = new Point(0, 0, 1, 1);

            Sphere ball = new Sphere();
            ball.SetPosition(0, 0, 4);
            ball.Material.Diffuse = new Point(1, 0, 0, 1);
            scene.Object.Add(ball);

            Plane floor = new Plane();
            floor.Normal.SetPoint(0, 1, 0);
            floor.SetPosition(0, -1, 0);
            floor.Material.Shadow = 1;
            scene.Object.Add(floor);

            Light light = new Light();
            light.Position = new Point(0, 4, 0);
            scene.Light.Add(light);

            Raytracer raytracer = new Raytracer();
            ManualResetEvent done = new ManualResetEvent(false);
            // The finish callback sets the event. The test blocks on it and fails if rendering
            // takes more than ten seconds.
            raytracer.OnRaytracerFinished += sender => done.Set();
            // Init is called once; Start is then called twice on the same instance.
            raytracer.Init(4);
            raytracer.Start(32, 32, 0, scene);
            Assert.True(done.WaitOne(10000));

            Image image = raytracer.Image;
            MemoryStream bmp = new MemoryStream();
            // Written at 32 bits per pixel from the image's raw bytes, then loaded back as raw
            // pixel bytes.
            BMP.Write(bmp, image.Width, image.Height, 32, image.ToByteArray());

            bmp.Position = 0;
            byte[] pixels = BMP.Load(bmp);
            // the ball in the centre is lit red from above
            int centre = (16 * 32 + 16) * 4;
            Assert.True(pixels[centre] > 100 && pixels[centre + 1] == 0 && pixels[centre + 2] == 0);
            // the grey floor fills the bottom rows (row 0 is the bottom); the sky is the background
            byte[] floorColour = image.GetRGBA(0, 0);
            Assert.True(floorColour[0] > 0 && floorColour[0] == floorColour[1] && floorColour[1] == floorColour[2]);
            // Row 31 is the top, so its left pixel is the blue background in bytes.
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, image.GetRGBA(0, 31));
            Assert.Equal(1.0, raytracer.GetProgress());

            // every pixel was drawn opaque, the shadow under the ball too; then again with a reflecting floor
            for (int pass = 0; pass < 2; pass++)
            {
                if (pass == 1)
                {
                    floor.Material.Reflection = 0.5;
                    // A manual-reset event stays set, so it is cleared before the second Start;
                    // otherwise WaitOne would return at once.
                    done.Reset();
                    raytracer.Start(32, 32, 0, scene);
                    Assert.True(done.WaitOne(10000));
                }
                for (int i = 0; i < 32 * 32; i++)
                {
                    Assert.Equal(255, raytracer.Image.GetRGBA(i % 32, i / 32)[3]);
                }
            }
        }
    }
}
