/*
 * Simulates an `XnaParticleEmitter` for one short step and draws it. The test checks that the
 * particle shows where the generators pushed it and not where it was born. The creation generator
 * fixes life and size, the initial update generator applies the push, and the update generator
 * moves the particle on.
 */
namespace ca.talvetec.tests.xna
{
    using ca.talvetec.renderer.particle.generator;
    using ca.talvetec.xna;
    using ca.talvetec.xna.particle;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Xunit;

    [Collection("Graphics")]
    public class ParticleTest
    {
        private readonly GraphicsFixture mFixture;

        public ParticleTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void TheEmitterDrawsItsParticlesWhereTheGeneratorsMovedThem()
        {
            const int W = 64, H = 64;

            Color[] pixels = mFixture.Render(W, H, device =>
            {
                device.DepthStencilState = DepthStencilState.None;
                // Depth testing and culling are off, so the particle's quad draws however it
                // faces.
                device.RasterizerState = RasterizerState.CullNone;

                // One particle of half-size 0.5 is born at x = -3; its first push carries it to x = 3.
                XnaParticleEmitter emitter = new XnaParticleEmitter() { ParticlesPerSecond = 10 };
                emitter.Create(4, new BasicEffect(device) { DiffuseColor = new Vector3(0, 1, 0) }, device);
                emitter.Position.SetPoint(-3, 0, 0);
                emitter.ParticleCreationGenerator = new ParticleCreationGenerator()
                {
                    MinLife = 10, MaxLife = 10,
                    MinScale = new ca.talvetec.math.Point(0.5, 0.5, 0.5), MaxScale = new ca.talvetec.math.Point(0.5, 0.5, 0.5)
                };
                emitter.InitialUpdateGenerator.AddLast(new ParticleConstantForceGenerator(new ca.talvetec.math.Point(6, 0, 0), new ca.talvetec.math.Point()));
                emitter.ParticleUpdateGenerator.AddLast(new ParticleUpdateGenerator());
                // At 10 particles per second, 0.1 of a second gives one particle.
                emitter.Simulate(0.1);

                XnaMatrix view = new XnaMatrix() { Invert = true };
                view.PointAt(new ca.talvetec.math.Point(0, 0, 10), new ca.talvetec.math.Point(0, 0, 0));
                emitter.Draw(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 0.1f, 100), view.XMatrix);
            });

            // x = 3 at 10 away falls on column 55 of 64.
            Assert.Equal(new Color(0, 255, 0, 255), pixels[(H / 2) * W + 55]);
            // Column 9 is where x = -3, the birth point, would fall.
            Assert.Equal(0, pixels[(H / 2) * W + 9].A);
            Assert.Equal(0, pixels[(H / 2) * W + W / 2].A);
        }
    }
}
