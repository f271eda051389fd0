/*
 * Checks the OBJ reader and writer against small meshes parsed from in-memory text. Faces are
 * triangulated on load, and groups keep their names and index counts. UVs and normals end up per
 * corner. Written text is read back and compared corner by corner through each corner's index. A
 * final test repeats the round trip under a comma decimal separator.
 */
namespace ca.talvetec.tests.renderer
{
    using System.Globalization;
    using System.IO;
    using System.Text;
    using ca.talvetec.renderer.shape;
    using ca.talvetec.resource.files;
    using Xunit;

    public class ObjTest
    {
        /// <summary>
        /// Five points, a quad in group front and a triangle in group side. OBJ numbers points from
        /// 1, so f 1 2 3 4 maps to points 0 to 3.
        /// </summary>
        private const string Quad =
            "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\n" +
            "g front\nf 1 2 3 4\ng side\nf 1 5 2\n";

        private static PolygonMesh Read(string text)
        {
            // The text is encoded as ASCII and parsed from a memory stream.
            return OBJ.Load(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }

        [Fact]
        public void ReadsFacesAndGroupsAndWritesThemBack()
        {
            PolygonMesh mesh = Read(Quad);

            Assert.Equal(5, mesh.NumPoints);
            // The quad becomes two triangles.
            Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 0, 4, 1 }, mesh.Index);
            Assert.Equal("front", mesh.Group[0].Name);
            // Group counts are in indices, not faces: the quad's two triangles give 6 and the side
            // triangle gives 3.
            Assert.Equal(6, mesh.Group[0].Count);
            Assert.Equal(3, mesh.Group[1].Count);
            // Point 4 is the fifth v line, the only one with z = 1.
            Assert.Equal(1.0, mesh.GetPoint(4).z);

            // Write returns OBJ text, which is parsed again here.
            PolygonMesh again = Read(OBJ.Write(mesh));

            // Written faces carry texture indices, so the mesh comes back with a point per corner.
            Assert.Equal(mesh.NumIndices, again.NumIndices);
            // Point numbering differs after the round trip, so positions are compared through the
            // index at each corner rather than by point number.
            for (int i = 0; i < mesh.NumIndices; i++)
            {
                Assert.Equal(mesh.GetPoint(mesh.GetIndex(i)).x, again.GetPoint(again.GetIndex(i)).x);
                Assert.Equal(mesh.GetPoint(mesh.GetIndex(i)).y, again.GetPoint(again.GetIndex(i)).y);
                Assert.Equal(mesh.GetPoint(mesh.GetIndex(i)).z, again.GetPoint(again.GetIndex(i)).z);
            }
            Assert.Equal(new[] { "front", "side" }, again.Group.ConvertAll(g => g.Name));
        }

        [Fact]
        public void SplitsFacesOfFiveAndMoreCornersIntoFans()
        {
            // Point k lies at x = k and its UV at u = k / 10.
            const string Points = "v 0 0 0\nv 1 0 0\nv 2 0 0\nv 3 0 0\nv 4 0 0\nv 5 0 0\n";
            // The six-corner face gives four triangles, ending with 4,5,0. The separate face f 6 1
            // 2 then adds 5,0,1.
            PolygonMesh mesh = Read(Points + "f 1 2 3 4 5 6\nf 6 1 2\n");
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 4, 5, 0, 5, 0, 1 }, mesh.Index);

            // With vt indices the five-corner face gives three triangles, 0,1,2 then 0,2,3 then
            // 3,4,0: 9 corners.
            mesh = Read(Points + "vt 0 0\nvt 0.1 0\nvt 0.2 0\nvt 0.3 0\nvt 0.4 0\nf 1/1 2/2 3/3 4/4 5/5\n");
            Assert.Equal(9, mesh.NumIndices);
            for (int i = 0; i < 9; i++)
            {
                // Each corner has its own point here, so Point is read per corner: its x at i * 3
                // equals the original point number k, and u is k / 10.
                Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 3, 4, 0 }[i], mesh.Point[i * 3]);
                Assert.Equal(mesh.Point[i * 3] / 10, mesh.UV[i * 2], 9);
            }
        }

        [Fact]
        public void ReadsNormalsAndMoreUVsThanPoints()
        {
            const string Triangle = "v 0 0 0\nv 1 0 0\nv 0 1 0\n";

            // Four UVs for three points, and a trailing space after the face.
            PolygonMesh mesh = Read(Triangle + "vt 0 0\nvt 1 0\nvt 0 1\nvt 1 1\nvn 0 0 1\nf 1/4/1 2/2/1 3/3/1 \n");
            Assert.Equal(3, mesh.NumIndices);
            // The first corner uses vt 4, so its UV is (1, 1); UVs are indexed apart from points.
            Assert.Equal(new[] { 1.0, 1.0 }, new[] { mesh.UV[0], mesh.UV[1] });
            // The single normal vn 0 0 1 is copied to all three corners.
            Assert.Equal(new[] { 0.0, 0.0, 1.0, 0.0, 0.0, 1.0, 0.0, 0.0, 1.0 }, mesh.Normal);

            // The v//vn form carries no UV index. Normal[7] is the y of the third corner's normal.
            mesh = Read(Triangle + "vn 0 1 0\nf 1//1 2//1 3//1\n");
            Assert.Equal(1.0, mesh.Normal[7]);
        }

        [Fact]
        public void WritesNumbersWhateverTheCulture()
        {
            // The culture is process-visible state, so the old one is put back in finally even if
            // an assertion fails.
            CultureInfo saved = CultureInfo.CurrentCulture;
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            try
            {
                CultureInfo.CurrentCulture = comma;
                // A degenerate face f 1 1 1 keeps the point in use. The 0.5 is written while the
                // separator is a comma and read back, and it must still be 0.5.
                Assert.Equal(0.5, Read(OBJ.Write(Read("v 0.5 0 0\nf 1 1 1\n"))).Point[0]);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
