/*
 * Quaternion rotations stored in the inherited Point fields, with w as the scalar part. Values
 * come from a matrix, from an axis with an angle in w, or from Euler angles, which Rotate builds
 * from three single-axis quaternions joined by the Hamilton product operator. They go out as a
 * flat rotation matrix, as an axis-angle Point, or by rotating a Point in place. Conjugate,
 * Normalize and both Rotate overloads change this instance.
 */
namespace ca.talvetec.math
{
    using System;

    public class Quaternion : Point
    {
        /// <summary>
        /// Reads only the 3x3 block at indices 0-2, 4-6 and 8-10. A positive trace solves w first;
        /// otherwise the branch for the largest diagonal entry is taken, which keeps the square
        /// root argument well above zero. For the identity the trace is 3, so S = 0.5 / 2 = 0.25, w
        /// = 1 and x = y = z = 0.
        /// </summary>
        private Quaternion ToQuaternion(Matrix matrix)
        {
            Quaternion quat = new Quaternion();
            double trace = matrix[0] + matrix[5] + matrix[10];

            if (trace > 0.0f)
            {
                double S = 0.5 / Math.Sqrt(trace + 1.0);
                quat.w = 0.25 / S;
                quat.x = (matrix[9] - matrix[6]) * S;
                quat.y = (matrix[2] - matrix[8]) * S;
                quat.z = (matrix[4] - matrix[1]) * S;
            }
            else if ((matrix[0] > matrix[5]) && (matrix[0] > matrix[10]))
            {
                double S = Math.Sqrt(1.0 + matrix[0] - matrix[5] - matrix[10]) * 2.0;
                quat.w = (matrix[9] - matrix[6]) / S;
                quat.x = 0.25 * S;
                quat.y = (matrix[1] + matrix[4]) / S;
                quat.z = (matrix[2] + matrix[8]) / S;
            }
            else if (matrix[5] > matrix[10])
            {
                double S = Math.Sqrt(1.0 + matrix[5] - matrix[0] - matrix[10]) * 2;
                quat.w = (matrix[2] - matrix[8]) / S;
                quat.x = (matrix[1] + matrix[4]) / S;
                quat.y = 0.25 * S;
                quat.z = (matrix[6] + matrix[9]) / S;
            }
            else
            {
                double S = Math.Sqrt(1.0 + matrix[10] - matrix[0] - matrix[5]) * 2.0;
                quat.w = (matrix[4] - matrix[1]) / S;
                quat.x = (matrix[2] + matrix[8]) / S;
                quat.y = (matrix[6] + matrix[9]) / S;
                quat.z = 0.25 * S;
            }

            return quat;
        }

        /// <summary>
        /// Standard Hamilton product; it is not commutative, so operand order matters.
        /// </summary>
        public static Quaternion operator *(Quaternion quat1, Quaternion quat2)
        {
            return new Quaternion()
            {
                w = quat1.w * quat2.w - quat1.x * quat2.x - quat1.y * quat2.y - quat1.z * quat2.z,
                x = quat1.x * quat2.w + quat1.w * quat2.x - quat1.z * quat2.y + quat1.y * quat2.z,
                y = quat1.y * quat2.w + quat1.z * quat2.x + quat1.w * quat2.y - quat1.x * quat2.z,
                z = quat1.z * quat2.w - quat1.y * quat2.x + quat1.x * quat2.y + quat1.w * quat2.z
            };
        }

        /// <summary>
        /// Identity rotation (0, 0, 0, 1), with which Transform leaves points unchanged.
        /// </summary>
        public Quaternion()
        {
            this.SetPoint(0, 0, 0, 1);
        }

        public Quaternion(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public Quaternion(Matrix matrix)
        {
            Point quat = this.ToQuaternion(matrix);
            this.SetPoint(quat.x, quat.y, quat.z, quat.w);
        }

        /// <summary>
        /// The angle in axis.w is halved with no unit conversion, and the axis is not normalized,
        /// so the result is unit length only for a unit axis.
        /// </summary>
        public Quaternion(Point axis)
        {
            double s = Math.Sin(axis.w * 0.5);
            this.SetPoint(axis.x * s, axis.y * s, axis.z * s, Math.Cos(axis.w * 0.5));
        }

        public Quaternion(Quaternion quaternion)
        {
            this.SetPoint(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
        }

        /// <summary>
        /// Scale to a unit quaternion (all four components)
        /// </summary>
        public override Point Normalize()
        {
            double length = Math.Sqrt(x * x + y * y + z * z + w * w);
            // A zero length is left unchanged rather than divided by.
            if (length > 0.0)
            {
                this.SetPoint(x / length, y / length, z / length, w / length);
            }
            return this;
        }

        /// <summary>
        /// For a unit quaternion, negating the vector part gives the inverse rotation.
        /// </summary>
        public void Conjugate()
        {
            this.x = -this.x;
            this.y = -this.y;
            this.z = -this.z;
        }

        /// <summary>
        /// Unlike the Point constructor, this scales the angle by CMath.PI180 first, and the final
        /// Normalize makes the result unit length for any non-zero axis.
        /// </summary>
        public void Rotate(double x, double y, double z, double w)
        {
            w = w * CMath.PI180;
            double s = Math.Sin(w * 0.5);
            this.w = Math.Cos(w * 0.5);
            this.x = x * s;
            this.y = y * s;
            this.z = z * s;
            this.Normalize();
        }

        /// <summary>
        /// Replaces the current rotation rather than composing with it: each argument is one axis's
        /// angle passed to the four-argument Rotate, and the results are combined as (rx * ry) *
        /// rz.
        /// </summary>
        public void Rotate(double x, double y, double z)
        {
            Quaternion rx = new Quaternion();
            Quaternion ry = new Quaternion();
            Quaternion rz = new Quaternion();
            Quaternion r = new Quaternion();

            rx.Rotate(1, 0, 0, x);
            ry.Rotate(0, 1, 0, y);
            rz.Rotate(0, 0, 1, z);

            r = rx * ry * rz;

            this.SetPoint(r.x, r.y, r.z, r.w);
        }

        /// <summary>
        /// Rotates point in place with the nine terms ToMatrix writes, read by column: the new x is
        /// point dotted with (matrix[0], matrix[4], matrix[8]). This is a pure rotation only for a
        /// unit quaternion.
        /// </summary>
        public void Transform(Point point)
        {
            double xx = this.x * this.x;
            double yy = y * y;
            double zz = z * z;
            point.SetPoint(
              point.x * (1.0 - 2.0 * (yy + zz)) + point.y * (2.0 * (this.x * y + this.z * this.w)) + point.z * (2.0 * (this.x * z - y * this.w)),
              point.x * (2.0 * (this.x * y - this.z * this.w)) + point.y * (1.0 - 2.0 * (xx + zz)) + point.z * (2.0 * (y * z + this.x * this.w)),
              point.x * (2.0 * (this.x * z + y * this.w)) + point.y * (2.0 * (y * z - this.x * this.w)) + point.z * (1.0 - 2.0 * (xx + yy)));
        }

        /// <summary>
        /// Writes only indices 0-2, 4-6 and 8-10 and leaves the rest of the array as it was, so the
        /// array needs at least 11 elements.
        /// </summary>
        public void ToMatrix(double[] matrix)
        {
            double xx = this.x * this.x;
            double yy = y * y;
            double zz = z * z;
            matrix[0] = 1.0 - 2.0 * (yy + zz);
            matrix[1] = 2.0 * (this.x * y - this.z * this.w);
            matrix[2] = 2.0 * (this.x * z + y * this.w);
            matrix[4] = 2.0 * (this.x * y + this.z * this.w);
            matrix[5] = 1.0 - 2.0 * (xx + zz);
            matrix[6] = 2.0 * (y * z - this.x * this.w);
            matrix[8] = 2.0 * (this.x * z - y * this.w);
            matrix[9] = 2.0 * (y * z + this.x * this.w);
            matrix[10] = 1.0 - 2.0 * (xx + yy);
        }

        /// <summary>
        /// The angle 2 * acos(w) is NaN when w is outside [-1, 1]; a zero Magnitude returns a
        /// default Point instead.
        /// </summary>
        public Point ToAxisAngle()
        {
            double scale = this.Magnitude();
            if (scale != 0)
            {
                return new Point(this.x / scale, this.y / scale, this.z / scale, 2 * Math.Acos(this.w));
            }
            else
            {
                return new Point();
            }
        }
    }
}
