/*
 * Holds a ray as an origin and a direction. The default constructor builds two fresh Points, and
 * the other stores the given ones.
 */
using ca.talvetec.math;

namespace ca.talvetec.renderer.raytracer
{
    public class Ray
    {
        public Point Origin;
        public Point Direction;

        public Ray()
        {
            Origin = new Point();
            Direction = new Point();
        }

        public Ray(Point origin, Point direction)
        {
            Origin = origin;
            Direction = direction;
        }
    }
}
