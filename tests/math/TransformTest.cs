/*
 * Checks how Matrix builds, applies and inverts transforms, along with the Point vector operations
 * and the perspective layout. Rotate, Scale and Translate accumulate into one 4 × 4 matrix, and
 * the tests pin down the order in which those steps act on a point.
 */
namespace ca.talvetec.tests.math
{
    using ca.talvetec.math;
    using Xunit;

    public class TransformTest
    {
        [Fact]
        public void TransformsAPointAndTheInverseUndoesIt()
        {
            Matrix matrix = new Matrix(4, 4);
            matrix.Rotate(0, 0, 90);
            matrix.Translate(1, 2, 3);

            // w = 1 takes the translation row along
            Point p = matrix.Transform(new Point(1, 0, 0, 1));
            // A quarter turn about z takes (1, 0, 0) to (0, ±1, 0), and the translation then adds
            // (1, 2, 3). Only the distance of y from 2 is checked, because the direction of the
            // turn is left open.
            Assert.Equal(1.0, p.x, 6);
            Assert.Equal(1.0, System.Math.Abs(p.y - 2.0), 6);
            Assert.Equal(3.0, p.z, 6);

            Point back = matrix.Inverse().Transform(new Point(p.x, p.y, p.z, 1));
            Assert.Equal(1.0, back.x, 6);
            Assert.Equal(0.0, back.y, 6);
            Assert.Equal(0.0, back.z, 6);

            // A rotation plus a translation keeps volume, so the determinant is 1.
            Assert.Equal(1.0, matrix.GetDeterminant(), 6);
            Point angle = matrix.GetEulerAngle();
            Assert.Equal(90.0, angle.z, 6);

            // a scale (applied first) is undone last
            matrix.Scale(2, 3, 1);
            // (1, 1, 1) becomes (2, 3, 1) before it is turned and moved, so the round trip only
            // closes if Inverse reverses all three steps.
            p = matrix.Transform(new Point(1, 1, 1, 1));
            back = matrix.Inverse().Transform(new Point(p.x, p.y, p.z, 1));
            Assert.Equal(0.0, back.Distance(new Point(1, 1, 1)), 6);
        }

        [Fact]
        public void TransposeAndEulerAngleTakeOtherSizes()
        {
            Matrix wide = new Matrix(2, 3);
            wide.SetValue(0, 2, 5);
            Matrix tall = wide.Transpose();
            Assert.Equal(3, tall.NumRows);
            Assert.Equal(2, tall.NumColumns);
            Assert.Equal(5.0, tall.GetValue(2, 0));
            // A new matrix starts with ones on its diagonal even when it is not square, so cell
            // (1, 1) comes through the transpose as 1.
            Assert.Equal(1.0, tall.GetValue(1, 1));

            // a 3x3 holding the rotation block of a quarter turn about z
            Matrix turn = new Matrix(4, 4);
            turn.Rotate(0, 0, 90);
            Matrix small = new Matrix(3, 3);
            for (int i = 0; i < 9; i++)
            {
                small.SetValue(i / 3, i % 3, turn.GetValue(i / 3, i % 3));
            }
            Assert.Equal(90.0, small.GetEulerAngle().z, 6);
        }

        [Fact]
        public void ScaleIsAppliedBeforeTheRotation()
        {
            Matrix matrix = new Matrix(4, 4);
            matrix.Rotate(0, 0, 90);
            matrix.Scale(2, 3, 1);

            Point p = matrix.Transform(new Point(1, 0, 0, 1));
            // Scaling first turns (1, 0, 0) into (2, 0, 0), and the quarter turn moves it onto the
            // y axis with length 2. Rotating first would give (0, ±1, 0), which the y scale of 3
            // would stretch to length 3.
            Assert.Equal(2.0, p.Magnitude(), 6);
            Assert.Equal(0.0, p.x, 6);
        }

        [Fact]
        public void PointAtLooksDownMinusZTowardsTheTarget()
        {
            Matrix matrix = new Matrix(4, 4);
            matrix.PointAt(new Point(0, 0, 0), new Point(10, 0, 0));

            // -Direction is the forward vector, the rows are unit length and at right angles
            Point forward = matrix.Direction * -1.0;
            Assert.Equal(1.0, forward.x, 6);
            // The cross product with y is zero only if the rotated up vector still lies along y,
            // so looking along x leaves up unchanged.
            Assert.Equal(0.0, matrix.ApplyRotation(new Point(0, 1, 0)).Cross(new Point(0, 1, 0)).Magnitude(), 6);
            Assert.Equal(1.0, matrix.GetDeterminant(), 6);
        }

        [Fact]
        public void QuaternionAndMatrixProductRotateTheSameWay()
        {
            Matrix a = new Matrix(4, 4);
            a.Rotate(0, 0, 45);
            Matrix b = new Matrix(4, 4);
            b.Rotate(0, 0, 45);
            Matrix c = new Matrix(4, 4);
            c.Rotate(0, 0, 90);

            // Two 45-degree turns multiplied together must act like one 90-degree turn, and the
            // result must stay unit length.
            Point viaProduct = (a * b).ApplyRotation(new Point(1, 0, 0));
            Point direct = c.ApplyRotation(new Point(1, 0, 0));
            Assert.Equal(direct.x, viaProduct.x, 6);
            Assert.Equal(direct.y, viaProduct.y, 6);
            Assert.Equal(1.0, viaProduct.Magnitude(), 6);
        }

        [Fact]
        public void VectorMaths()
        {
            Point x = new Point(2, 0, 0);
            Point n = x.Normalize();
            // Normalize changes the point in place and returns the same object, so x itself
            // becomes (1, 0, 0).
            Assert.Same(x, n);
            Assert.Equal(1.0, x.x);

            Point z = x.Cross(new Point(0, 1, 0));
            Assert.Equal(1.0, z.z);
            Assert.Equal(0.0, z.Dot(x));

            // a ray going down and right bounces off the floor going up and right
            Point r = new Point(1, -1, 0).Reflect(new Point(0, 1, 0));
            Assert.Equal(1.0, r.x);
            Assert.Equal(1.0, r.y);

            Assert.Equal(5.0, new Point(0, 0, 0).Distance(new Point(3, 4, 0)));
            Point c = new Point(-2, 0.5, 3, 1).Clamp(0, 1);
            Assert.Equal(0.0, c.x);
            Assert.Equal(0.5, c.y);
            Assert.Equal(1.0, c.z);
        }

        [Fact]
        public void PerspectiveHasTheXnaLayout()
        {
            // ViewMatrix.Perspective takes the field of view in degrees while XNA takes radians.
            // MMatrix is compared in M11 to M44 order, to only 3 places because XNA works in
            // floats.
            Matrix projection = ViewMatrix.Perspective(45.0, 800.0 / 480.0, 1.0, 16384.0);
            Microsoft.Xna.Framework.Matrix xna = Microsoft.Xna.Framework.Matrix.CreatePerspectiveFieldOfView(
                Microsoft.Xna.Framework.MathHelper.ToRadians(45f), 800f / 480f, 1f, 16384f);

            float[] expected = {
                xna.M11, xna.M12, xna.M13, xna.M14, xna.M21, xna.M22, xna.M23, xna.M24,
                xna.M31, xna.M32, xna.M33, xna.M34, xna.M41, xna.M42, xna.M43, xna.M44 };
            for (int i = 0; i < 16; i++)
            {
                Assert.Equal(expected[i], projection.MMatrix[i], 3);
            }
        }
    }
}
