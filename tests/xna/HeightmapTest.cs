namespace ca.talvetec.tests.xna
{
    using ca.talvetec.math;
    using ca.talvetec.renderer.shape;
    using ca.talvetec.resource;
    using ca.talvetec.xna;
    using ca.talvetec.xna.collision;
    using ca.talvetec.xna.collision.colliders;
    using Microsoft.Xna.Framework.Graphics;
    using Xunit;

    [Collection("Graphics")]
    public class HeightmapTest
    {
        private readonly GraphicsFixture mFixture;

        public HeightmapTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Land from a 3x3 grey image, grey 40 per column and 80 per row, so the ground is the
        /// slope (80x + 160z) / 255 over x and z from 0 to 1.
        /// </summary>
        private XnaHeightmap Land()
        {
            int[] pixels = new int[9];
            for (int i = 0; i < 9; i++)
            {
                int grey = 40 * (i % 3) + 80 * (i / 3);
                pixels[i] = (grey << 16) | (grey << 8) | grey;
            }
            Image image = new Image();
            image.Create(pixels, 3, 3);
            Heightmap mesh = new Heightmap();
            mesh.Create(image);

            return mFixture.Invoke(() =>
            {
                XnaHeightmap land = new XnaHeightmap() { Name = "Land" };
                land.Create(mesh, XnaModel.DrawType.Static, VertexPositionNormalTexture.VertexDeclaration, mFixture.GraphicsDevice);
                return land;
            });
        }

        [Fact]
        public void AHeightmapModelAnswersTheFloorHeight()
        {
            XnaHeightmap land = Land();

            Assert.Equal((80 * 0.8 + 160 * 0.3) / 255, land.GetFloor(0.8, 0.3), 6);
            Assert.Equal((80 * 0.25 + 160 * 0.9) / 255, land.GetFloor(0.25, 0.9), 6);
        }

        [Fact]
        public void TheManagerFindsTheFloorUnderAPointThatSankIntoTheLand()
        {
            // The land is placed as a level places it: 10 wide, 2.55 high, from x, z = -5.
            XnaHeightmap land = Land();
            land.ModelMatrix.Scale(10, 2.55, 10);
            land.ModelMatrix.Translate(-5, 0, -5);
            CollisionManager manager = new CollisionManager();
            manager.CollidableObject.Add(new HeightmapCollider() { Model = land, Extents = land.Bounding.Extents });

            // At x = 3, z = -2 (0.8, 0.3 on the map) the floor is 1.12 high.
            CollisionInput input = new CollisionInput() { PreviousPoint = new Point(3, 5, -2), CurrentPoint = new Point(3, 1, -2) };
            CollisionOutput output = manager.Check(null, input);
            Assert.Same(land, output.Model2);
            Assert.Equal(1.12, output.Intersection.y, 6);

            input.CurrentPoint = new Point(3, 1.2, -2);
            Assert.Null(manager.Check(null, input));
        }
    }
}
