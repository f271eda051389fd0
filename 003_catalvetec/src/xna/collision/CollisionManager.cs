using System.Collections.Generic;

namespace ca.talvetec.xna.collision
{
    /// <summary>
    /// Holds the colliders of a scene and tests a moving model against all of them.
    /// </summary>
    public class CollisionManager
    {
        public List<ICollider> CollidableObject;

        public CollisionManager()
        {
            CollidableObject = new List<ICollider>();
        }

        /// <summary>
        /// Tests the input (a segment from PreviousPoint to CurrentPoint) against every collider
        /// except the model's own, and returns the hit nearest to PreviousPoint with Model2 set to
        /// the model that was hit, or null. A hit without an intersection point counts as at
        /// PreviousPoint.
        /// </summary>
        public CollisionOutput Check(XnaModel model, CollisionInput input)
        {
            CollisionOutput nearest = null;
            double nearestDistance = 0;

            for (int i = 0; i < CollidableObject.Count; i++)
            {
                ICollider collider = CollidableObject[i];
                if (model != null && collider.Model == model)
                    continue;

                CollisionOutput output = collider.Check(input);
                if (output == null)
                    continue;

                output.Model2 = collider.Model;

                double distance = 0;
                if (output.Intersection != null && input.PreviousPoint != null)
                    distance = output.Intersection.Distance(input.PreviousPoint);

                if (nearest == null || distance < nearestDistance)
                {
                    nearest = output;
                    nearestDistance = distance;
                }
            }

            return nearest;
        }
    }
}
