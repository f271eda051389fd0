/*
 * Plain data for a collision query: a movement from previous to current point, plus extents and a
 * transform.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.collision
{  
    public class CollisionInput
    {
        public Point PreviousPoint;
        public Point CurrentPoint;
        public Point Extents;
        public Matrix Transform;
    }
}
