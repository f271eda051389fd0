/*
 * Builds `XnaModel`s from primitive meshes on the fixture's device and checks two results. A red
 * cube must be drawn where the camera looks, and a segment must cross a scaled disc's triangles at
 * the right place. `mFixture.Invoke` runs the model creation and returns the new model for the
 * collision test.
 */
namespace ca.talvetec.tests.xna
{
    using ca.talvetec.renderer.shape.primitives;
    using ca.talvetec.xna;
    using ca.talvetec.xna.collision;
    using ca.talvetec.xna.collision.colliders;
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

        [Theory]
        [InlineData(false)]
        [InlineData(true)] // a skinned model created without a skeleton draws as a plain one
        public void AModelBuiltFromAMeshDrawsWhereTheCameraLooks(bool skinned)
        {
            const int W = 64, H = 64;

            Color[] pixels = mFixture.Render(W, H, device =>
            {
                device.DepthStencilState = DepthStencilState.Default;
                // With culling off, the cube's faces draw whatever their winding.
                device.RasterizerState = RasterizerState.CullNone;

                BasicEffect effect = new BasicEffect(device) { DiffuseColor = new Vector3(1, 0, 0) };
                XnaModel model = skinned ? new XnaSkeleton() : new XnaModel();
                model.ShaderEffect = effect;
                model.Create(new Cube(1, 1, 1), XnaModel.DrawType.Static, VertexPositionNormalTexture.VertexDeclaration, device);
                model.ModelMatrix.Translate(-3, 0, 0);

                // The camera stands at x = -3, z = 6 and looks at the cube.
                XnaMatrix view = new XnaMatrix() { Invert = true };
                view.PointAt(new ca.talvetec.math.Point(-3, 0, 6), new ca.talvetec.math.Point(-3, 0, 0));
                // An aspect ratio of 1 matches the square 64×64 target.
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 0.1f, 100);

                model.Draw(projection, view.XMatrix);
            });

            // The centre pixel must be opaque red, and the corner at (2, 2) must stay empty.
            Assert.Equal(new Color(255, 0, 0, 255), pixels[(H / 2) * W + W / 2]);
            Assert.Equal(0, pixels[2 * W + 2].A);
        }

        [Fact]
        public void TheManagerFindsWhereASegmentCrossesAModelsTriangles()
        {
            // A disc of radius 1, doubled in size and placed at z = -10, facing the segment.
            XnaModel disc = mFixture.Invoke(() =>
            {
                XnaModel model = new XnaModel() { Name = "Target" };
                model.Create(new Circle(16, 1), XnaModel.DrawType.Static, VertexPositionNormalTexture.VertexDeclaration, mFixture.GraphicsDevice);
                return model;
            });
            // The disc's radius becomes 2.
            disc.ModelMatrix.Scale(2, 2, 2);
            disc.ModelMatrix.Translate(0, 0, -10);
            CollisionManager manager = new CollisionManager();
            manager.CollidableObject.Add(new ObjectCollider() { Model = disc, Extents = disc.Bounding.Extents });

            // Traced: (1.5, 0.2) is about 1.51 from the centre, inside the 16-sided disc whose
            // edges stay at least 2 · cos(π/16) ≈ 1.96 out.
            CollisionInput input = new CollisionInput() { PreviousPoint = new ca.talvetec.math.Point(1.5, 0.2, 0), CurrentPoint = new ca.talvetec.math.Point(1.5, 0.2, -30) };
            CollisionOutput output = manager.Check(null, input);
            Assert.Same(disc, output.Model2);
            Assert.Equal(-10.0, output.Intersection.z, 6);

            // Moving both ends to x = 2.5 puts the segment more than 2 from the centre, outside
            // every triangle.
            input.PreviousPoint.x = input.CurrentPoint.x = 2.5;
            Assert.Null(manager.Check(null, input));
        }
    }
}
