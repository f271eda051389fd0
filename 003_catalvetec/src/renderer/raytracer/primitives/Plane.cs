/*
 * Ray-traced plane through the shape's position with a public Normal, which also supplies tiled
 * texture coordinates.
 */
namespace ca.talvetec.renderer.raytracer.primitives
{
    using System;

    using ca.talvetec.math;
    using ca.talvetec.math.intersection;

    public class Plane : RayShape
    {
        public Point Normal;

        public Plane()
        {
            this.Normal = new Point();
        }

        public override RayIntersectTest IntersectTest(Ray ray)
        {
            Point intersection;
            if (Intersect.RayPlane( ray.Origin, ray.Direction, this.GetPosition(), this.Normal, out intersection))
            {
                RayIntersectTest test = new RayIntersectTest( this );
                test.Point = intersection;
                // UV is the fractional part of the absolute hit point divided by the scale, taken
                // from the two axes other than the normal's largest component, with x winning
                // ties. With hit point (2.5, 0, 3.25), scale 1 on every axis and normal (0, 1, 0),
                // f = (0.5, 0, 0.25) and UV = (0.5, 0.25).
                Point f = (test.Point / this.GetScale()).Absolute();
                f.SetPoint(f.x - Math.Floor(f.x), f.y - Math.Floor(f.y), f.z - Math.Floor(f.z));
                Point n = this.Normal.Absolute();
                if (n.x >= n.y && n.x >= n.z)
                    test.UV.SetPoint(f.y, f.z);
                else if (n.y >= n.x && n.y >= n.z)
                    test.UV.SetPoint(f.x, f.z);
                else
                    test.UV.SetPoint(f.x, f.y);
                test.Normal = this.Normal;
                return test;
            }
            return null;
        }
    }
}
