/*
 * Sphere for the ray tracer, centred at the shape's position with the x scale as its radius; a hit
 * reports the point p1, the normal from the centre to that point, and polar texture coordinates.
 */
using ca.talvetec.math.intersection;
using ca.talvetec.math;
using System;

namespace ca.talvetec.renderer.raytracer.primitives
{
    public class Sphere : RayShape
    {
        public override RayIntersectTest IntersectTest(Ray ray)
        {
            Point p1, p2;

            if (Intersect.RaySphere(ray.Origin,
                                    ray.Direction,
                                    GetPosition(),
                                    GetScale().x,
                                    out p1,
                                    out p2))
            {
                RayIntersectTest intersectTest = new RayIntersectTest(this);

                intersectTest.Point = p1;
                intersectTest.Normal = (intersectTest.Point - GetPosition()).Normalize();

                // The UV comes from the normal after mMatrix.ApplyRotation, so the texture turns
                // with the shape.
                intersectTest.UV = GetPolarUV(mMatrix.ApplyRotation(intersectTest.Normal).Normalize());

                return intersectTest;
            }

            return null;
        }

        public Point GetPolarUV(Point normal)
        {
            Point r = new Point();
            // theta runs from 0 where normal.y is −1 to π where it is +1, so r.y goes from 0 at
            // the lower pole to 1 at the upper pole.
            double theta = Math.Acos(-normal.y);

            r.y = theta / Math.PI;
            // phi lies in 0..0.5; a negative z mirrors it to 1 − phi, so u covers the whole
            // circle.
            double phi = Math.Acos(normal.x / Math.Sin(theta)) / (2.0 * Math.PI);

            if (normal.z < 0)
            {
                r.x = 1.0 - phi;
            }
            else
            {
                r.x = phi;
            }

            // NaN fails every comparison; at a pole Sin(theta) is 0 and Acos then returns NaN, so
            // such values become 1.0.
            if (!(r.x >= double.MinValue))
            {
                r.x = 1.0;
            }

            if (!(r.y >= double.MinValue))
            {
                r.y = 1.0;
            }

            return r;
        }
    }
}
