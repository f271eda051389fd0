/*
 * Reports where the segment from an input's previous point to its current point crosses a plane,
 * returning the hit point and the plane's normal, or null on a miss.
 */
using ca.talvetec.math;
using ca.talvetec.renderer.shape.primitives;
using ca.talvetec.renderer.shape;
using ca.talvetec.resource;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Point = ca.talvetec.math.Point;
using ca.talvetec.math.intersection;

namespace ca.talvetec.xna.collision.colliders
{
    public class PointPlaneCollider : ICollider
    {
        public PointPlaneCollider()
            : base()
        {
        }

        public override CollisionOutput Check(CollisionInput input)
        {
            CollisionOutput output = new CollisionOutput();
            // With a model, its matrix gives both the normal and, below, the point on the plane;
            // without one, the collider's own Transform direction and CurrentPoint are used.
            Point plane = (Model != null) ? Model.ModelMatrix.GetDirection() : Transform.Direction;

            if (Model != null)
                CurrentPoint = Model.ModelMatrix.GetTranslation();

            if (Intersect.LinePlane(input.PreviousPoint, input.CurrentPoint, CurrentPoint, plane, out output.Intersection))
            {
                output.Normal = plane;

                return output;
            }

            return null;
        }
    }
}
