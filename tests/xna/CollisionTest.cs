/*
 * Tests collision checks of a segment running from `PreviousPoint` to `CurrentPoint`. Colliders
 * take their place, size and turn from an `XnaModel`'s `ModelMatrix` and from `Extents`. If they
 * have no model, they use their own `CurrentPoint` and `Transform`. `CollisionManager.Check` runs
 * the segment against every registered collider except the model passed in, and returns the
 * nearest hit's model, intersection and normal. It returns null when nothing is hit, and a
 * collider's own `Check` behaves the same way.
 */
namespace ca.talvetec.tests.xna
{
    using System;
    using ca.talvetec.math;
    using ca.talvetec.xna;
    using ca.talvetec.xna.collision;
    using ca.talvetec.xna.collision.colliders;
    using Xunit;

    public class CollisionTest
    {
        /// <summary>
        /// Builds a cube of half-size 1 centred at (x, y, z). The collider is given the model's own
        /// `Extents` point rather than a separate one.
        /// </summary>
        private static BoxCollider Box(string name, double x, double y, double z)
        {
            XnaModel model = new XnaModel() { Name = name };
            model.Bounding.Extents.SetPoint(1, 1, 1);
            model.ModelMatrix.Translate(x, y, z);
            return new BoxCollider() { Model = model, Extents = model.Bounding.Extents };
        }

        [Fact]
        public void TheManagerReturnsTheNearestHitOfTheOtherModels()
        {
            CollisionManager manager = new CollisionManager();
            BoxCollider arrow = Box("Arrow", 0, 0, 0);
            // The arrow is registered too, and the segment starts inside it. Passing `arrow.Model`
            // to `Check` is what leaves it out of the results.
            manager.CollidableObject.Add(arrow);
            manager.CollidableObject.Add(Box("Far", 0, 0, -20));
            manager.CollidableObject.Add(Box("Target", 0, 0, -10));
            manager.CollidableObject.Add(Box("Aside", 5, 0, -5));

            CollisionInput input = new CollisionInput() { PreviousPoint = new Point(0, 0, 0), CurrentPoint = new Point(0, 0, -30) };
            CollisionOutput output = manager.Check(arrow.Model, input);

            Assert.Equal("Target", output.Model2.Name);
            // The target is centred at z = -10 with half-size 1, so the segment enters its near
            // face at -9, and that face's normal points back along +z.
            Assert.Equal(-9.0, output.Intersection.z, 6);
            Assert.Equal(1.0, output.Normal.z, 6);

            // Traced: y rises by 1/6 per unit of z, so y is 1.5 to 1.83 across the target (z -9 to
            // -11) and 3.17 to 3.5 across "Far". Both exceed their half-height of 1, and "Aside"
            // lies at x 4 to 6, so nothing is hit.
            input.CurrentPoint = new Point(0, 5, -30);
            Assert.Null(manager.Check(arrow.Model, input));
        }

        [Fact]
        public void ABoxTurnsAndScalesWithItsModel()
        {
            BoxCollider box = Box("Wall", 0, 0, -10);
            box.Model.ModelMatrix.Scale(4, 1, 1);
            box.Model.ModelMatrix.Rotate(0, 90, 0);

            // Turned by 90 degrees, the 8-wide wall runs along z: its near face is at z = -6.
            CollisionOutput output = box.Check(new CollisionInput() { PreviousPoint = new Point(0, 0, 0), CurrentPoint = new Point(0, 0, -30) });
            Assert.Equal(-6.0, output.Intersection.z, 6);
            // Only the size of the normal is pinned, because after the turn the test does not fix
            // its sign.
            Assert.Equal(1.0, System.Math.Abs(output.Normal.z), 6);

            // It is only 2 wide along x, so a segment 3 to the side passes it.
            Assert.Null(box.Check(new CollisionInput() { PreviousPoint = new Point(3, 0, 0), CurrentPoint = new Point(3, 0, -30) }));
        }

        /// <summary>
        /// Shared by several tests and only read, never changed, so each test sees the same segment
        /// from the origin to z = -30.
        /// </summary>
        private static readonly CollisionInput Shot = new CollisionInput() { PreviousPoint = new Point(0, 0, 0), CurrentPoint = new Point(0, 0, -30) };

        [Theory]
        [InlineData(typeof(PointPlaneCollider), -10.0, true)]
        [InlineData(typeof(PointCircleCollider), -10.0, false)]
        [InlineData(typeof(PointCubeCollider), -10.0, false)]
        [InlineData(typeof(PointSphereCollider), -9.0, false)]
        public void TheManagerFindsTheHitOfEachVolume(Type type, double hitZ, bool hitsAside)
        {
            // A volume of size 1 facing the segment at z = -10, set up as the collision loader does.
            XnaModel model = new XnaModel() { Name = "Target" };
            model.Bounding.Extents.SetPoint(1, 1, 1);
            model.ModelMatrix.Translate(0, 0, -10);
            // Each listed type must have a parameterless constructor and implement `ICollider`.
            ICollider collider = (ICollider)Activator.CreateInstance(type);
            collider.Model = model;
            collider.Extents = model.Bounding.Extents;
            CollisionManager manager = new CollisionManager();
            manager.CollidableObject.Add(collider);

            // A null model leaves no collider out.
            CollisionOutput output = manager.Check(null, Shot);
            Assert.Same(model, output.Model2);
            // For these data, the plane, disc and cube report the centre's z of -10, while the
            // sphere reports its surface at -9.
            Assert.Equal(hitZ, output.Intersection.z, 6);

            // Only the endless plane is hit by a segment 3 to the side.
            CollisionInput aside = new CollisionInput() { PreviousPoint = new Point(3, 0, 0), CurrentPoint = new Point(3, 0, -30) };
            Assert.Equal(hitsAside, manager.Check(null, aside) != null);
        }

        [Fact]
        public void AColliderWithoutAModelStandsAtItsOwnPointAndTransform()
        {
            // With no `Model` set, these colliders are placed at their own `CurrentPoint`.
            foreach (ICollider collider in new ICollider[] { new PointPlaneCollider(), new PointCircleCollider(), new PointCubeCollider() })
            {
                collider.CurrentPoint = new Point(0, 0, -10);
                collider.Transform = new Matrix(4, 4);
                collider.Extents = new Point(1, 1, 1);
                Assert.Equal(-10.0, collider.Check(Shot).Intersection.z, 6);
            }
        }

        [Fact]
        public void AnObjectGivesItsNearestFaceWithinTheSegment()
        {
            // Two faces of a cube at (0, 0, 5), the far one (z 4.5) first in index order.
            XnaModel model = new XnaModel() { StrideSize = 3, Index = new short[] { 0, 1, 2, 3, 4, 5 } };
            model.Vertex = new float[] { -1, -1, -0.5f, 2, -1, -0.5f, -1, 2, -0.5f, -1, -1, 0.5f, 2, -1, 0.5f, -1, 2, 0.5f };
            model.ModelMatrix.Translate(0, 0, 5);
            ObjectCollider collider = new ObjectCollider() { Model = model, Extents = new Point(0.5, 0.5, 0.5) };

            CollisionOutput output = collider.Check(new CollisionInput() { PreviousPoint = new Point(0, 0, 10), CurrentPoint = new Point(0, 0, 0) });
            // The segment runs from z = 10 down to 0, so it meets 5.5 before 4.5, even though 4.5
            // comes first in index order.
            Assert.Equal(5.5, output.Intersection.z, 6);
            // Ending inside, before the far face.
            Assert.Null(collider.Check(new CollisionInput() { PreviousPoint = new Point(0, 0, 5.2), CurrentPoint = new Point(0, 0, 5.0) }));
        }

        [Fact]
        public void ASphereWithoutExtentsOnEitherSideIsNotHit()
        {
            // The input point is 1 away from the sphere's centre. A hit is reported only once both
            // sides have extents.
            SphereCollider sphere = new SphereCollider() { CurrentPoint = new Point(0, 0, 0) };
            CollisionInput input = new CollisionInput() { CurrentPoint = new Point(0, 0, 1), Extents = new Point(1, 1, 1) };
            Assert.Null(sphere.Check(input));
            input.Extents = null;
            Assert.Null(sphere.Check(input));

            sphere.Extents = new Point(1, 1, 1);
            Assert.Null(sphere.Check(input));
            input.Extents = new Point(1, 1, 1);
            Assert.NotNull(sphere.Check(input));
        }
    }
}
