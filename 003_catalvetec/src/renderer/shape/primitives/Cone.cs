using System;
using ca.talvetec.math;

namespace ca.talvetec.renderer.shape.primitives
{
    /// <summary>
    /// The side of a cone around the z axis, without a base, centred on the origin like Cylinder:
    /// the tip is at z = height / 2 and the base ring at z = -height / 2. As in Cylinder, the
    /// points come in pairs (tip, base) for each angle, the last pair repeating the first so the
    /// texture wraps once around, and each pair gives one triangle.
    /// </summary>
    public class Cone : PolygonMesh
    {
        public Cone(int numPoint, double radius, double height)
        {
            height = height * 0.5;

            // Make even (each angle needs a tip and a base point)
            if (numPoint % 2 != 0)
            {
                numPoint++;
            }

            this.Create(numPoint, (numPoint - 2) / 2 * 3);

            for (int i = 0; i < numPoint; i += 2)
            {
                double angle = (double)i / (double)(numPoint - 2) * 6.283185308;

                this.SetPoint(i, new Point(0, 0, height));
                this.SetPoint(i + 1, new Point(Math.Cos(angle) * radius, Math.Sin(angle) * radius, -height));

                Point uv = new Point((double)i / (double)(numPoint - 2), 1);
                this.SetUV(i, uv);
                this.SetUV(i + 1, new Point(uv.x, 0));

                // Same winding as Cylinder: tip, base, next base
                if (i < numPoint - 2)
                {
                    this.Index[i / 2 * 3] = i;
                    this.Index[i / 2 * 3 + 1] = i + 1;
                    this.Index[i / 2 * 3 + 2] = i + 3;
                }
            }

            CreateNormals();
        }
    }
}
