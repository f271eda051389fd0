namespace ca.talvetec.tests.xna
{
    using ca.talvetec.renderer.shape.primitives;
    using ca.talvetec.xna;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Xunit;

    [Collection("Graphics")]
    public class ModelTest
    {
        private readonly GraphicsFixture mFixture;

        public ModelTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void AModelBuiltFromAMeshDrawsWhereTheCameraLooks()
        {
            const int W = 64, H = 64;

            Color[] pixels = mFixture.Render(W, H, device =>
            {
                device.DepthStencilState = DepthStencilState.Default;
                device.RasterizerState = RasterizerState.CullNone;

                BasicEffect effect = new BasicEffect(device) { DiffuseColor = new Vector3(1, 0, 0) };
                XnaModel model = new XnaModel() { ShaderEffect = effect };
                model.Create(new Cube(1, 1, 1), XnaModel.DrawType.Static, VertexPositionNormalTexture.VertexDeclaration, device);
                model.ModelMatrix.Translate(-3, 0, 0);

                // The camera stands at x = -3, z = 6 and looks at the cube.
                XnaMatrix view = new XnaMatrix() { Invert = true };
                view.PointAt(new ca.talvetec.math.Point(-3, 0, 6), new ca.talvetec.math.Point(-3, 0, 0));
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 0.1f, 100);

                model.Draw(projection, view.XMatrix);
            });

            Assert.Equal(new Color(255, 0, 0, 255), pixels[(H / 2) * W + W / 2]);
            Assert.Equal(0, pixels[2 * W + 2].A);
        }
    }
}
