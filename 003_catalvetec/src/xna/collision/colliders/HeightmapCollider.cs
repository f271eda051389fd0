/*
 * Tests a point against a heightmap. The point's x and z are mapped into the map's unit square. A
 * point at or below the floor there is lifted to the floor height.
 */
using ca.talvetec.math;
using ca.talvetec.renderer.shape.primitives;
using ca.talvetec.renderer.shape;
using ca.talvetec.resource;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Point = ca.talvetec.math.Point;

namespace ca.talvetec.xna.collision.colliders
{
    public class HeightmapCollider : ICollider
    {
        private Point mLocalPoint;

        public HeightmapCollider()
            : base()
        {
            mLocalPoint = new Point();
        }

        public override CollisionOutput Check(CollisionInput input)
        {
            XnaHeightmap map = (XnaHeightmap)Model;

            mLocalPoint.SetPoint(input.CurrentPoint.x, 0, input.CurrentPoint.z);

            Point translation = map.ModelMatrix.GetTranslation();
            Point scale = map.ModelMatrix.GetScale();

            // World to map space: with a translation x of 10 and a scale x of 20, a world x of 15
            // becomes 0.25.
            mLocalPoint.x = (mLocalPoint.x - translation.x) / scale.x;
            mLocalPoint.z = (mLocalPoint.z - translation.z) / scale.z;

            // Outside the unit square the map gives no floor, and the check returns null.
            if (mLocalPoint.x >= 0.0 && mLocalPoint.x <= 1.0 && mLocalPoint.z >= 0.0 && mLocalPoint.z <= 1.0)
            {
                mLocalPoint.y = (map.GetFloor(mLocalPoint.x, mLocalPoint.z) * scale.y) + translation.y;
                
                if (input.CurrentPoint.y <= mLocalPoint.y)
                {
                    // Only the intersection is filled in; x and z stay the input's, and y is the
                    // floor.
                    return new CollisionOutput()
                    {
                        Intersection = new Point(input.CurrentPoint.x, mLocalPoint.y, input.CurrentPoint.z)
                    };
                }
            }

            return null;
        }
    }
}
