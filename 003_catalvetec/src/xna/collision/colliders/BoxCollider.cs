using System;
using ca.talvetec.math;

namespace ca.talvetec.xna.collision.colliders
{
    /// <summary>
    /// A box around the model: its bounding box (Bounding.Centre, half-sizes Extents) in the
    /// model's space, turned, scaled and moved with the model. Without a model, the box is
    /// axis-aligned at CurrentPoint. Check finds where the segment from PreviousPoint to
    /// CurrentPoint of the input first enters the box, and the normal of the face it enters
    /// through; a segment that starts inside hits at its start, without a normal.
    /// </summary>
    public class BoxCollider : ICollider
    {
        public BoxCollider()
        {
        }

        public override CollisionOutput Check(CollisionInput input)
        {
            Point centre = new Point();
            Point translation = CurrentPoint;
            Matrix matrix = new Matrix(4, 4);

            if (Model != null)
            {
                CurrentPoint = Model.ModelMatrix.GetTranslation();
                translation = CurrentPoint;
                matrix = Model.ModelMatrix.GetMatrix();
                centre = Model.Bounding.Centre;
            }

            // The segment in the box's space: undo the move, then the turn and the scale.
            Point[] axis = new Point[3];
            double[] scale = { matrix.ScaleValue.x, matrix.ScaleValue.y, matrix.ScaleValue.z };
            double[] start = new double[3];
            double[] end = new double[3];
            double[] low = { centre.x - Extents.x, centre.y - Extents.y, centre.z - Extents.z };
            double[] high = { centre.x + Extents.x, centre.y + Extents.y, centre.z + Extents.z };

            Point from = input.PreviousPoint - translation;
            Point to = input.CurrentPoint - translation;
            for (int i = 0; i < 3; i++)
            {
                axis[i] = new Point(matrix.MMatrix[i * 4], matrix.MMatrix[i * 4 + 1], matrix.MMatrix[i * 4 + 2]);
                start[i] = from.Dot(axis[i]) / scale[i];
                end[i] = to.Dot(axis[i]) / scale[i];
            }

            // Slabs: the latest entry and the earliest exit along the segment.
            double tEnter = 0.0;
            double tExit = 1.0;
            int enterAxis = -1;
            double enterSide = 0.0;
            for (int i = 0; i < 3; i++)
            {
                double d = end[i] - start[i];
                if (Math.Abs(d) < 1e-12)
                {
                    if (start[i] < low[i] || start[i] > high[i])
                        return null;
                    continue;
                }

                double t1 = (low[i] - start[i]) / d;
                double t2 = (high[i] - start[i]) / d;
                double side = -1.0;
                if (t1 > t2)
                {
                    double t = t1;
                    t1 = t2;
                    t2 = t;
                    side = 1.0;
                }

                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                    enterSide = side;
                }
                if (t2 < tExit)
                    tExit = t2;

                if (tEnter > tExit)
                    return null;
            }

            CollisionOutput output = new CollisionOutput();
            output.Intersection = input.PreviousPoint + (input.CurrentPoint - input.PreviousPoint) * tEnter;
            if (enterAxis != -1)
            {
                output.Normal = (new Point(axis[enterAxis]) * enterSide).Normalize();
            }
            return output;
        }
    }
}
