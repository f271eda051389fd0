/*
 * Tests the segment a point moved along, from input.PreviousPoint to input.CurrentPoint, against a
 * sphere of radius Extents.x around this collider's CurrentPoint, which follows the Model's
 * translation when there is a Model. A hit returns the intersection with a normal from the centre;
 * a miss returns null.
 */
using ca.talvetec.math.intersection;
using ca.talvetec.math;
using System;

namespace ca.talvetec.xna.collision.colliders
{
    public class PointSphereCollider : ICollider
    {
        Point mIntersectionFar;

        public PointSphereCollider()
        {

        }

        public override CollisionOutput Check(CollisionInput input)
        {
            CollisionOutput output = new CollisionOutput();

            if (Model != null)
            {
                CurrentPoint = Model.ModelMatrix.GetTranslation();
            }

            if (Intersect.LineSphere(input.PreviousPoint, input.CurrentPoint, CurrentPoint, Extents.x, out output.Intersection, out mIntersectionFar))
            {
                output.Normal = (output.Intersection - CurrentPoint).Normalize();

                return output;
            }

            return null;
        }
    }
}
