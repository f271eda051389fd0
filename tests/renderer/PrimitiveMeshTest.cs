/*
 * Builds each primitive mesh and requires a well-formed triangle list, with indices in range and
 * normals of usable length. It then spot-checks a few cone and rectangle points. Further tests
 * check that the torus uses every point and has the corner count of a closed grid. The last checks
 * that CreateNormals works on a mesh made with points but no index list.
 */
namespace ca.talvetec.tests.renderer
{
    using System.Collections.Generic;
    using ca.talvetec.math;
    using ca.talvetec.renderer.shape;
    using ca.talvetec.renderer.shape.primitives;
    using Xunit;

    public class PrimitiveMeshTest
    {
        /// <summary>
        /// Requires a non-empty list whose length is a multiple of three and every index inside the
        /// point range. The normal at each index must have length between 0.1 and just over 1.
        /// </summary>
        private static void AssertWellFormed(PolygonMesh mesh)
        {
            Assert.True(mesh.NumIndices > 0);
            Assert.Equal(0, mesh.NumIndices % 3);
            for (int i = 0; i < mesh.NumIndices; i++)
            {
                int index = mesh.GetIndex(i);
                Assert.InRange(index, 0, mesh.NumPoints - 1);
                // Cylinder and Sphere average the normals where their seams meet, so not all are unit length.
                Assert.InRange(mesh.GetNormal(index).Magnitude(), 0.1, 1.000001);
            }
        }

        [Fact]
        public void BuildsEachPrimitive()
        {
            PolygonMesh[] meshes =
            {
                new Circle(8, 1.0),
                new Circle(8, 0.5, 1.0, 0.0),
                new Cone(8, 1.0, 2.0),
                new Cube(1, 2, 3),
                new Cylinder(8, 1.0, 2.0),
                new Rectangle(2, 1),
                new Sphere(8, 6, 1.0, 0.0),
                new Torus(6, 4, 0.25, 1.0),
            };
            foreach (PolygonMesh mesh in meshes)
            {
                AssertWellFormed(mesh);
            }

            // Cone(8, 1.0, 2.0): point 0 sits at z 1 and point 1 at z -1, a height of 2 centred on
            // zero. Point 3 lies on the rim, one unit from the axis.
            Cone cone = new Cone(8, 1.0, 2.0);
            Assert.Equal(1.0, cone.GetPoint(0).z, 6);
            Assert.Equal(-1.0, cone.GetPoint(1).z, 6);
            Assert.Equal(1.0, new Point(cone.GetPoint(3).x, cone.GetPoint(3).y).Magnitude(), 6);

            // The rectangle faces the same way as the circle.
            Rectangle rectangle = new Rectangle(2, 1);
            // Point 2 is the far corner at (2, 1).
            Assert.Equal(2.0, rectangle.GetPoint(2).x);
            Assert.Equal(1.0, rectangle.GetPoint(2).y);
            // Normal 0 of each shape must share the same z.
            Assert.Equal(new Circle(8, 1.0).GetNormal(0).z, rectangle.GetNormal(0).z, 6);
        }

        [Fact]
        public void TorusJoinsEveryRing()
        {
            // 6 by 4 segments give 24 points. At six triangle corners each, that makes 144
            // indices.
            Torus torus = new Torus(6, 4, 0.25, 1.0);

            // Every point must appear at least once in the index list.
            HashSet<int> used = new HashSet<int>(torus.Index);

            Assert.Equal(torus.NumPoints, used.Count);
            // Each point of a closed torus is a corner of six triangles.
            Assert.Equal(6 * 4 * 6, torus.NumIndices);
        }

        [Fact]
        public void CreatesNormalsForAMeshWithoutIndices()
        {
            PolygonMesh mesh = new PolygonMesh();
            // Three points and zero indices, so CreateNormals has to work from the points alone.
            mesh.Create(3, 0);
            mesh.SetPoint(0, new Point(0, 0, 0));
            mesh.SetPoint(1, new Point(1, 0, 0));
            mesh.SetPoint(2, new Point(0, 1, 0));

            mesh.CreateNormals();

            // The triangle lies in the z = 0 plane, so its normal is along z. Its sign is not
            // checked, only that all corners agree.
            Assert.Equal(1.0, System.Math.Abs(mesh.GetNormal(0).z), 6);
            Assert.Equal(mesh.GetNormal(0).z, mesh.GetNormal(2).z, 6);
        }
    }
}
