/*
 * Tests a moving point against a flat circle. The point's path from input.PreviousPoint to
 * input.CurrentPoint is handed to Intersect.LinePlane with the circle's centre and direction. A
 * hit counts only when it lies within Extents.x of the centre.
 */
using ca.talvetec.math;
using ca.talvetec.math.intersection;
using System;

namespace ca.talvetec.xna.collision.colliders
{   
    public class PointCircleCollider : ICollider
    {
        public override ca.talvetec.xna.collision.CollisionOutput Check(CollisionInput input)
        {
            CollisionOutput output = new CollisionOutput();
            Point direction = (Model != null) ? Model.ModelMatrix.GetDirection() : Transform.Direction;

            // With a model attached, the centre comes from the model's matrix and is stored back
            // into CurrentPoint, replacing any value set earlier.
            if (Model != null)
            {
                CurrentPoint = Model.ModelMatrix.GetTranslation();
            }

            if (Intersect.LinePlane(
                    input.PreviousPoint,
                    input.CurrentPoint,
                    CurrentPoint,
                    direction,
                    out output.Intersection) == true)
            {
                if (Intersect.PointSphere(
                        output.Intersection,
                        CurrentPoint,
                        Extents.x) == true)
                {
                    // The normal points from the centre out to the hit point; a miss returns null
                    // instead of an empty output.
                    output.Normal = (output.Intersection - CurrentPoint).Normalize();
                    return output;
                }
            }
            return null;
        }
    }
}
