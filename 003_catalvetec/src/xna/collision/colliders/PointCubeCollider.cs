/*
 * Collides a moving point, taken as the segment from its previous to its current position, against
 * a box. It first tests the plane through the box centre facing the box's direction, then tests
 * whether that crossing lies within the cube extents.
 */
namespace ca.talvetec.xna.collision.colliders
{
    using Microsoft.Xna.Framework;

    using ca.talvetec.math;
    using ca.talvetec.math.intersection;
    using Point = ca.talvetec.math.Point;

    public class PointCubeCollider : ICollider
    {
        public PointCubeCollider()
        {
        }

        public override CollisionOutput Check(CollisionInput input)
        {
            CollisionOutput output = new CollisionOutput();
            Point normal = (this.Model != null) ? this.Model.ModelMatrix.GetDirection() : this.Transform.Direction;
            // With a Model attached, the model's translation overwrites CurrentPoint on every
            // check, which keeps the box centre on the model.
            if (this.Model != null)
            {
                this.CurrentPoint = this.Model.ModelMatrix.GetTranslation();
            }
            if (Intersect.LinePlane(input.PreviousPoint, input.CurrentPoint, this.CurrentPoint, normal, out output.Intersection))
            {
                if (Intersect.PointCube(output.Intersection, this.CurrentPoint, this.Extents))
                {
                    output.Normal = normal;
                    return output;
                }
            }
            return null;
        }
    }
}
