/*
 * Builds a cubic Bezier curve from four control points and checks the points at t = 0, 0.5 and 1.
 */
namespace ca.talvetec.tests.math
{
    using ca.talvetec.math;
    using ca.talvetec.math.bezier;
    using Xunit;

    public class BezierCurveTest
    {
        [Fact]
        public void CubicCurvePoints()
        {
            BezierCurve curve = new BezierCurve();
            curve.AddPoint(new Point(0, 0));
            curve.AddPoint(new Point(0, 1));
            curve.AddPoint(new Point(1, 1));
            curve.AddPoint(new Point(1, 0));

            // At t = 0 and t = 1 the curve has to pass through the first and last control points,
            // (0,0) and (1,0).
            Point start = curve.GetCurvePoint(0.0);
            Point middle = curve.GetCurvePoint(0.5);
            Point end = curve.GetCurvePoint(1.0);

            Assert.Equal(0.0, start.x, 9);
            Assert.Equal(0.0, start.y, 9);
            // At t = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8. That gives x = 3/8 × 1 + 1/8 × 1 =
            // 0.5 and y = 3/8 × 1 + 3/8 × 1 = 0.75.
            Assert.Equal(0.5, middle.x, 9);
            Assert.Equal(0.75, middle.y, 9);
            Assert.Equal(1.0, end.x, 9);
            Assert.Equal(0.0, end.y, 9);
        }
    }
}
