/*
 * Base ray-traced shape whose IntersectTest returns null, meaning no hit, until a subclass
 * overrides it.
 */
namespace ca.talvetec.renderer.raytracer
{
    using ca.talvetec.math;

    public class RayShape : Shape
    {
        public RayShape()
            : base()
        {
        }

        public virtual RayIntersectTest IntersectTest( Ray ray )
        {
            return null;
        }
    }
}
