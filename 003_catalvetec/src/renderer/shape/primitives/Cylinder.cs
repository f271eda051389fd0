/*
 * Builds an open tube mesh centred on the origin along z, as a strip of top/bottom vertex pairs
 * around the circle. The last pair duplicates the first as a seam, so texture u runs from 0 to 1.
 * After normals are generated, the normals of the seam and the first pair are averaged, so shading
 * matches across the join.
 */
using System;
using ca.talvetec.math;

namespace ca.talvetec.renderer.shape.primitives
{
    public class Cylinder : PolygonMesh
    {
        public Cylinder(int numPoint, double radius, double height)
        {
            // Half the height goes each way, so z spans -height/2 to +height/2.
            height = height * 0.5;

            // Make even (Each border needs the same number of points)
            if (numPoint % 2 != 0)
            {
                numPoint++;
            }

            // Every pair except the seam pair starts one quad of two triangles, six indices each.
            // For example, numPoint 8 gives 18 indices for 3 quads.
            this.Create(numPoint, (numPoint - 2) * 3);

            // Set points for the bottom and top border of the circle
            for (int i = 0; i < numPoint; i += 2)
            {
                // Dividing by numPoint - 2 puts the last pair at a full turn, on top of pair 0.
                // With numPoint 8 the angles are 0, 2π/3, 4π/3 and 2π.
                double angle = (double)i / (double)(numPoint - 2) * 6.283185308;

                Point p1 = new Point(Math.Cos(angle) * radius, Math.Sin(angle) * radius, height);
                Point p2 = new Point(p1.x, p1.y, -height);

                this.SetPoint(i, p1);
                this.SetPoint(i + 1, p2);

                Point uv = new Point((double)i / (double)(numPoint - 2), 1);
                this.SetUV(i, uv);
                this.SetUV(i + 1, new Point(uv.x, 0));

                // Setup triangles
                if (i < numPoint - 2)
                {
                    this.Index[i * 3] = i;
                    this.Index[i * 3 + 1] = i + 1;
                    this.Index[i * 3 + 2] = i + 3;
                    this.Index[i * 3 + 3] = i + 3;
                    this.Index[i * 3 + 4] = i + 2;
                    this.Index[i * 3 + 5] = i;
                }
            }

            CreateNormals();

            if (numPoint > 2)
            {
                // Create new normal for last vertex
                int last = numPoint * 3 - 6;

                this.Normal[0] = (this.Normal[0] + this.Normal[last]) * 0.5;
                this.Normal[1] = (this.Normal[1] + this.Normal[last + 1]) * 0.5;
                this.Normal[2] = (this.Normal[2] + this.Normal[last + 2]) * 0.5;
                this.Normal[3] = (this.Normal[3] + this.Normal[last + 3]) * 0.5;
                this.Normal[4] = (this.Normal[4] + this.Normal[last + 4]) * 0.5;
                this.Normal[5] = (this.Normal[5] + this.Normal[last + 5]) * 0.5;

                this.Normal[last] = this.Normal[0];
                this.Normal[last + 1] = this.Normal[1];
                this.Normal[last + 2] = this.Normal[2];
                this.Normal[last + 3] = this.Normal[3];
                this.Normal[last + 4] = this.Normal[4];
                this.Normal[last + 5] = this.Normal[5];
            }
        }
    }
}
