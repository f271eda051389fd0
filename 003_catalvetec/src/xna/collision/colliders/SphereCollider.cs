/*
 * Tests another collider's input against this one and returns a CollisionOutput on contact, or
 * null otherwise.
 */
using ca.talvetec.math.intersection;

namespace ca.talvetec.xna.collision.colliders
{
    public class SphereCollider : ICollider
    {
        public SphereCollider()
        {
        }

        public override CollisionOutput Check( CollisionInput input )
        {
            CollisionOutput output = new CollisionOutput();

            if ( Model != null )
            {
                // When a model is attached, its matrix translation replaces CurrentPoint before
                // testing.
                CurrentPoint = Model.ModelMatrix.GetTranslation();
            }

            // Check Sphere - AABB
            if ( Extents != null && input.Extents != null )
            {
                // Treats the input as a sphere at its CurrentPoint with radius input.Extents.x,
                // and this collider as a box at CurrentPoint with Extents; a hit returns a fresh
                // output with no fields filled in.
                if ( Intersect.SphereAABB( input.CurrentPoint, input.Extents.x, CurrentPoint, Extents ) )
                {
                    return output;
                }
            }
            // Check AABB - Sphear
            else if ( Extents != null && input.Extents != null )
            {
                if ( Intersect.SphereAABB( CurrentPoint, Extents.x, input.CurrentPoint, input.Extents ) )
                {
                    return output;
                }
            }
            // Check Sphere - Sphere
            else if ( Extents != null && input.Extents != null && Intersect.SphereSphereSweep(
                PreviousPoint,
                CurrentPoint,
                Extents.x,
                input.PreviousPoint,
                input.CurrentPoint,
                input.Extents.x,
                out output.Centre1,
                out output.Centre2,
                out output.Intersection ) )
            {
                output.Normal = (output.Intersection - output.Centre1).Normalize();
                return output;
            }
            // Null means no contact was found.
            return null;
        }
    }
}
