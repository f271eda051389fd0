/*
 * Holds a centre point and extents, both created in the constructor so neither starts null.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.collision
{
    public class BoundingVolume
    {
        public Point Centre;
        public Point Extents;

        public BoundingVolume()
        {
            Centre = new Point();
            Extents = new Point();
        }
    }
}
