namespace ca.talvetec.tests.math
{
    using ca.talvetec.math;
    using ca.talvetec.renderer.raytracer;
    using ca.talvetec.renderer.raytracer.primitives;
    using ca.talvetec.renderer.shape;
    using ca.talvetec.resource;
    using Xunit;

    public class IntersectTest
    {
        private static RayScene Scene()
        {
            RayScene scene = new RayScene();

            Sphere sphere = new Sphere();
            sphere.SetPosition(0, 0, 5);
            sphere.SetScale(1, 1, 1);
            scene.Object.Add(sphere);

            Plane floor = new Plane();
            floor.Normal.SetPoint(0, 1, 0);
            floor.SetPosition(0, -2, 0);
            scene.Object.Add(floor);

            // a 2 x 2 square facing the camera at z = 3, to the right of the sphere
            Square square = new Square(new Point(2, -1, 3), new Point(4, -1, 3), new Point(4, 1, 3), new Point(2, 1, 3));
            scene.Object.Add(square);

            return scene;
        }

        [Fact]
        public void RaySceneFindsTheNearestPrimitive()
        {
            RayScene scene = Scene();

            RayIntersectTest sphereHit = scene.FindIntersection(new Ray(new Point(0, 0, 0), new Point(0, 0, 1)));
            Assert.IsType<Sphere>(sphereHit.Object);
            Assert.Equal(4.0, sphereHit.Point.z, 9);
            Assert.Equal(-1.0, sphereHit.Normal.z, 9);
            Assert.Equal(4.0, sphereHit.Distance, 9);

            // from inside the sphere the hit is where the ray leaves it, in front
            RayIntersectTest inside = scene.FindIntersection(new Ray(new Point(0, 0, 5), new Point(0, 0, 1)));
            Assert.Equal(6.0, inside.Point.z, 9);

            RayIntersectTest floorHit = scene.FindIntersection(new Ray(new Point(0, 0, 0), new Point(0, -1, 1).Normalize()));
            Assert.IsType<Plane>(floorHit.Object);
            Assert.Equal(-2.0, floorHit.Point.y, 9);
            Assert.Equal(2.0, floorHit.Point.z, 9);

            RayIntersectTest squareHit = scene.FindIntersection(new Ray(new Point(3.5, 0.5, 0), new Point(0, 0, 1)));
            Assert.IsType<Square>(squareHit.Object);
            Assert.Equal(3.0, squareHit.Point.z, 9);
            // UV runs 0 to 1 across the square
            Assert.Equal(0.75, squareHit.UV.x, 9);
            Assert.Equal(0.75, squareHit.UV.y, 9);
        }

        [Fact]
        public void RaysThatMissOrPointAwayFindNothing()
        {
            RayScene scene = Scene();

            // beside the square, above the floor, past the sphere
            Assert.Null(scene.FindIntersection(new Ray(new Point(4.5, 0, 0), new Point(0, 0, 1))));
            // the sphere and the square are behind, the floor is parallel
            Assert.Null(scene.FindIntersection(new Ray(new Point(0, 0, 0), new Point(0, 0, -1))));
            Assert.Null(scene.FindIntersection(new Ray(new Point(3, 0, 10), new Point(1, 0, 0))));
        }

        [Fact]
        public void HeightmapFloorFollowsEachTriangle()
        {
            // 2 x 2 pixels: only the far right corner is raised, so the quad's two triangles differ
            Image image = new Image();
            image.Create(new int[] { 0x000000, 0x000000, 0x000000, 0xFFFFFF }, 2, 2);
            Heightmap map = new Heightmap();
            map.Create(image);

            Assert.Equal(0.2, map.GetFloor(0.2, 0.6), 9);
            Assert.Equal(0.2, map.GetFloor(0.6, 0.2), 9);
            Assert.Equal(0.9, map.GetFloor(0.9, 0.95), 9);
            Assert.Equal(1.0, map.GetFloor(1.5, 2.0), 9);
        }
    }
}
