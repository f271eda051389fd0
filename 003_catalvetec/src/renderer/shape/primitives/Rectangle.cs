using ca.talvetec.math;

namespace ca.talvetec.renderer.shape.primitives
{
    /// <summary>
    /// A flat rectangle in the xy plane, centred on the origin, reaching extentX and extentY
    /// either side (as Cube takes its extents). Two triangles, wound like Circle's.
    /// </summary>
    public class Rectangle : PolygonMesh
    {
        public Rectangle(double x, double y)
        {
            Create(4, 6);

            SetPoint(0, new Point(-x, -y, 0));
            SetPoint(1, new Point(x, -y, 0));
            SetPoint(2, new Point(x, y, 0));
            SetPoint(3, new Point(-x, y, 0));

            SetUV(0, new Point(0, 0));
            SetUV(1, new Point(1, 0));
            SetUV(2, new Point(1, 1));
            SetUV(3, new Point(0, 1));

            Index[0] = 0;
            Index[1] = 1;
            Index[2] = 2;
            Index[3] = 2;
            Index[4] = 3;
            Index[5] = 0;

            CreateNormals();
        }
    }
}
