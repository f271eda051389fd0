using ca.talvetec.math;

namespace ca.talvetec.xna.collision
{
    /// <summary>
    /// What a collider found: the hit point and the surface normal there, the two centres of a
    /// sphere sweep, and the model that was hit. Unused fields stay null.
    /// </summary>
    public class CollisionOutput
    {
        public Point Intersection;
        public Point Normal;
        public Point Centre1;
        public Point Centre2;
        public XnaModel Model2;

        public CollisionOutput()
        {
        }
    }
}
