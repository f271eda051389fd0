/*
 * Checks how SVG path data becomes Bezier paths: each test wraps one or more `d` strings in a
 * minimal document, loads it with `SVG.Load` from an in-memory ASCII stream, and reads back the
 * points and their two control points. Each point holds an incoming control `C1` and an outgoing
 * control `C2`, so a cubic segment splits its controls between its start and end points. Lines,
 * quadratic curves and arcs all come out in that cubic form, which is why the expected controls
 * are worked out by hand in the tests.
 */
namespace ca.talvetec.tests.renderer
{
    using System.IO;
    using System.Text;
    using ca.talvetec.math;
    using ca.talvetec.math.bezier;
    using ca.talvetec.renderer.shape;
    using ca.talvetec.resource.files;
    using Xunit;

    public class SvgTest
    {
        /// <summary>
        /// Puts the path data into a single path inside one group, so a test only has to supply the
        /// `d` string.
        /// </summary>
        private static PathGroup Read(string d)
        {
            string svg = "<svg><g><path d=\"" + d + "\"/></g></svg>";
            return SVG.Load(new MemoryStream(Encoding.ASCII.GetBytes(svg)));
        }

        private static void AssertPoint(double x, double y, Point p)
        {
            // The third argument rounds both values to six decimal places before comparing, which
            // absorbs the rounding in the curve and arc arithmetic.
            Assert.Equal(x, p.x, 6);
            Assert.Equal(y, p.y, 6);
        }

        [Fact]
        public void ReadsLinesAndClosedPaths()
        {
            // Traced: `M 10 20` gives (10, 20), relative `l 5 0` gives (15, 20), `V 30` gives (15,
            // 30) and `h -5` gives (10, 30). `z` marks the path as a loop without adding the start
            // point again, so there are 4 points.
            PathGroup group = Read("M 10 20 l 5 0 V 30 h -5 z M 0 0 L 1 1");

            Assert.Equal(2, group.Path.Count);
            BezierPath first = group.Path[0].BezierPath;
            Assert.True(first.Loop);
            Assert.Equal(4, first.NumPoints);
            AssertPoint(15, 20, first.GetPoint(1).Point);
            AssertPoint(15, 30, first.GetPoint(2).Point);
            AssertPoint(10, 30, first.GetPoint(3).Point);
            Assert.False(group.Path[1].BezierPath.Loop);
            Assert.Equal(2, group.Path[1].BezierPath.NumPoints);

            // Pairs after M draw lines; after z the current point is the subpath's start.
            group = Read("M 0 0 10 0 10 10 m .5 0 z m 5 5 10 0");
            // Traced: the first subpath ends at (10, 10), so `m .5 0` moves to (10.5, 10) and `z`
            // closes a one-point path there. `m 5 5` then starts at (15.5, 15), and the implicit
            // relative pair `10 0` lines to (25.5, 15).
            Assert.Equal(3, group.Path.Count);
            Assert.Equal(3, group.Path[0].BezierPath.NumPoints);
            AssertPoint(15.5, 15, group.Path[2].BezierPath.GetPoint(0).Point);
            AssertPoint(25.5, 15, group.Path[2].BezierPath.GetPoint(1).Point);

            // Each path element has its own path.
            group = SVG.Load(new MemoryStream(Encoding.ASCII.GetBytes("<svg><g><path d=\"M 0 0 L 1 1\"/><path d=\"M 2 2 L 3 3\"/></g></svg>")));
            Assert.Equal(2, group.Path[1].BezierPath.NumPoints);
            // Shows that the second path element's points do not land in the first path's
            // `BezierPath`.
            Assert.NotSame(group.Path[0].BezierPath, group.Path[1].BezierPath);
        }

        [Fact]
        public void SmoothCurveMirrorsThePreviousControlPoint()
        {
            // The `C` controls go out on (0, 0) as `C2` and into (10, 0) as `C1`; the `S`
            // segment's second control (20, -10) becomes `C1` of its end point.
            BezierPath path = Read("M 0 0 C 0 10 10 10 10 0 S 20 -10 20 0").Path[0].BezierPath;

            Assert.Equal(3, path.NumPoints);
            AssertPoint(0, 10, path.GetPoint(0).C2);
            AssertPoint(10, 10, path.GetPoint(1).C1);
            // The mirror of (10, 10) through (10, 0).
            AssertPoint(10, -10, path.GetPoint(1).C2);
            AssertPoint(20, -10, path.GetPoint(2).C1);

            // After a line there is no control to mirror: the first one is the current point.
            path = Read("M 0 0 L 10 0 S 20 10 30 0").Path[0].BezierPath;
            // Point 1 is (10, 0), the end of the line, so its outgoing control collapses onto it.
            AssertPoint(10, 0, path.GetPoint(1).C2);
        }

        [Fact]
        public void ReadsQuadraticCurves()
        {
            BezierPath path = Read("M 0 0 Q 3 3 6 0 T 12 0").Path[0].BezierPath;

            Assert.Equal(3, path.NumPoints);
            // As a cubic: controls two thirds of the way to (3, 3).
            AssertPoint(2, 2, path.GetPoint(0).C2);
            // The end-side control is (6, 0) + 2/3 · ((3, 3) − (6, 0)) = (4, 2).
            AssertPoint(4, 2, path.GetPoint(1).C1);
            AssertPoint(6, 0, path.GetPoint(1).Point);
            // T mirrors (3, 3) through (6, 0) to (9, -3).
            AssertPoint(8, -2, path.GetPoint(1).C2);
            // The end-side control of the `T` segment is (12, 0) + 2/3 · ((9, -3) − (12, 0)) =
            // (10, -2).
            AssertPoint(10, -2, path.GetPoint(2).C1);
            AssertPoint(12, 0, path.GetPoint(2).Point);
        }

        [Fact]
        public void ACurveMayStartASubpath()
        {
            // After z the curve has no point before it to take its first control point.
            BezierPath path = Read("M 0 0 L 5 5 z C 0 10 10 10 10 0 z").Path[1].BezierPath;

            // The second subpath holds only the curve's end (10, 0) with its incoming control (10,
            // 10). The first control (0, 10) has no point of its own to sit on.
            Assert.Equal(1, path.NumPoints);
            AssertPoint(10, 0, path.GetPoint(0).Point);
            AssertPoint(10, 10, path.GetPoint(0).C1);
        }

        [Fact]
        public void NumbersMayHaveExponents()
        {
            // Covers both exponent letters and an explicit plus sign: 1e1 = 10, 2.5e-1 = 0.25 and
            // 1E+1 = 10. The trailing `20 0` is a further implicit line.
            BezierPath path = Read("M 1e1 0 L 2.5e-1 1E+1 20 0").Path[0].BezierPath;

            Assert.Equal(3, path.NumPoints);
            AssertPoint(10, 0, path.GetPoint(0).Point);
            AssertPoint(0.25, 10, path.GetPoint(1).Point);
            AssertPoint(20, 0, path.GetPoint(2).Point);
        }

        [Fact]
        public void ArcsBecomeCurves()
        {
            // A half circle around (10, 0) as two quarters; the radius 5 grows to reach the end point.
            BezierPath path = Read("M 0 0 A 5 5 0 0 1 20 0 l 5 0").Path[0].BezierPath;
            // Uses the usual cubic control length for a quarter circle, 4/3 · tan(π/8) times the
            // radius, with the radius grown to 10. The endpoints are 20 apart, so a radius of 5
            // cannot span them.
            double k = 4.0 / 3.0 * System.Math.Tan(System.Math.PI / 8.0) * 10.0;

            // The points are the start, the arc's top (10, -10), its end (20, 0), and (25, 0). The
            // last one comes from the relative `l 5 0`, which shows that the current point is left
            // at the arc's end.
            Assert.Equal(4, path.NumPoints);
            AssertPoint(0, -k, path.GetPoint(0).C2);
            AssertPoint(10 - k, -10, path.GetPoint(1).C1);
            AssertPoint(10, -10, path.GetPoint(1).Point);
            AssertPoint(10 + k, -10, path.GetPoint(1).C2);
            AssertPoint(20, -k, path.GetPoint(2).C1);
            AssertPoint(20, 0, path.GetPoint(2).Point);
            AssertPoint(25, 0, path.GetPoint(3).Point);

            // The other sweep, relative, takes the lower half.
            path = Read("M 0 0 a 10 10 0 0 0 20 0").Path[0].BezierPath;
            // A radius of 10 exactly spans the 20 units, and sweep flag 0 puts the midpoint at
            // (10, 10) instead of (10, -10).
            AssertPoint(10, 10, path.GetPoint(1).Point);
        }
    }
}
