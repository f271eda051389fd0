namespace ca.talvetec.tests.renderer
{
    using System.IO;
    using System.Text;
    using ca.talvetec.renderer.shape;
    using ca.talvetec.resource.files;
    using Xunit;

    public class ObjTest
    {
        private const string Quad =
            "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\n" +
            "g front\nf 1 2 3 4\ng side\nf 1 5 2\n";

        private static PolygonMesh Read(string text)
        {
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
            Assert.Equal(6, mesh.Group[0].Count);
            Assert.Equal(3, mesh.Group[1].Count);
            Assert.Equal(1.0, mesh.GetPoint(4).z);

            PolygonMesh again = Read(OBJ.Write(mesh));

            // Written faces carry texture indices, so the mesh comes back with a point per corner.
            Assert.Equal(mesh.NumIndices, again.NumIndices);
            for (int i = 0; i < mesh.NumIndices; i++)
            {
                Assert.Equal(mesh.GetPoint(mesh.GetIndex(i)).x, again.GetPoint(again.GetIndex(i)).x);
                Assert.Equal(mesh.GetPoint(mesh.GetIndex(i)).y, again.GetPoint(again.GetIndex(i)).y);
                Assert.Equal(mesh.GetPoint(mesh.GetIndex(i)).z, again.GetPoint(again.GetIndex(i)).z);
            }
            Assert.Equal(new[] { "front", "side" }, again.Group.ConvertAll(g => g.Name));
        }
    }
}
