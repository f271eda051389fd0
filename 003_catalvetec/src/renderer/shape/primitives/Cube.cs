/*
 * Builds a box centred on the origin with half-extents x, y and z, made of twelve triangles over
 * twelve points. Points 8 to 11 repeat corners 7, 6, 4 and 5, so the faces at +y and −y can carry
 * their own texture coordinates. Normals are made last, once every point and index is set.
 */
using ca.talvetec.math;
using Microsoft.Xna.Framework.Graphics;
namespace ca.talvetec.renderer.shape.primitives
{
    public class Cube : PolygonMesh
    {
        public Cube(double x, double y, double z)
        {	
            // 12 points, 36 indexes
            Create(12, 36);

            SetPoint(0, new Point(-x, -y, -z));
            SetPoint(1, new Point(x, -y, -z));
            SetPoint(2, new Point(x, y, -z));
            SetPoint(3, new Point(-x, y, -z));

            SetPoint(4, new Point(-x, -y, z));
            SetPoint(5, new Point(x, -y, z));
            SetPoint(6, new Point(x, y, z));
            SetPoint(7, new Point(-x, y, z));

            // These copies of the +z corners are used only by the +y and −y faces.
            SetPoint(8, new Point(-x, y, z));
            SetPoint(9, new Point(x, y, z));
            SetPoint(10, new Point(-x, -y, z));
            SetPoint(11, new Point(x, -y, z));

            SetUV(0, new Point(0, 0));
            SetUV(1, new Point(1, 0));
            SetUV(2, new Point(1, 1));
            SetUV(3, new Point(0, 1));
            SetUV(4, new Point(1, 0));
            SetUV(5, new Point(0, 0));
            SetUV(6, new Point(0, 1));
            SetUV(7, new Point(1, 1));
            SetUV(8, new Point(0, 0));
            SetUV(9, new Point(1, 0));
            SetUV(10, new Point(0, 1));
            SetUV(11, new Point(1, 1));
	
	        // Each face uses six consecutive indices for two triangles; the first triangle of
	        // every face is written first and the second afterwards: 0–5 the −z face, 6–11 −x,
	        // 12–17 −y, 18–23 +z, 24–29 +x, 30–35 +y.
	        Index[0] = 0;
	        Index[1] = 3;
	        Index[2] = 2;
	        Index[6] = 0;
	        Index[7] = 4;
	        Index[8] = 7;
	        Index[12] = 0;
	        Index[13] = 1;
	        Index[14] = 11;
	        Index[18] = 5;
	        Index[19] = 6;
	        Index[20] = 7;
	        Index[24] = 5;
	        Index[25] = 1;
	        Index[26] = 2;
	        Index[30] = 9;
	        Index[31] = 2;
	        Index[32] = 3;
	        Index[3] = 2;
	        Index[4] = 1;
	        Index[5] = 0;
	        Index[9] = 7;
	        Index[10] = 3;
	        Index[11] = 0;
	        Index[15] = 11;
	        Index[16] = 10;
	        Index[17] = 0;
	        Index[21] = 7;
	        Index[22] = 4;
	        Index[23] = 5;
	        Index[27] = 2;
	        Index[28] = 6;
	        Index[29] = 5;
	        Index[33] = 3;
	        Index[34] = 8;
	        Index[35] = 9;

            CreateNormals();
        }
    }
}
