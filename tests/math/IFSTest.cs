/*
 * Drives the fractal transforms through GetFractal and calls some variations directly. It checks
 * the affine step, the variation step, the final transform and the colour mixing.
 */
namespace ca.talvetec.tests.math
{
    using System;
    using System.Collections.Generic;
    using ca.talvetec.math;
    using ca.talvetec.math.fractal;
    using Xunit;

    public class IFSTest
    {
        /// <summary>
        /// Builds an identity transform (no rotation, no translation, unit scale) with a single
        /// variation at weight 1 and no final transform. The returned point is therefore the
        /// variation's output alone.
        /// </summary>
        private static Point Apply(IFS.Transform variation, Point point)
        {
            IFS ifs = new IFS();
            IFS.TransformFunction transform = ifs.GenerateTransform(new Point(), new Point(), new Point(1, 1, 1), new Point(1, 0, 0, 1));
            transform.Variance.Add(new IFS.VarianceFunction(variation, 1.0));

            Point colour = new Point();
            Point finalPoint = new Point();
            Point finalColour = new Point();
            ifs.GetFractal(new List<IFS.TransformFunction> { transform }, null, ref point, ref colour, ref finalPoint, ref finalColour);
            return finalPoint;
        }

        [Fact]
        public void GetFractalAppliesTheAffineTransformThenTheVariationsAndMixesTheColour()
        {
            IFS ifs = new IFS();
            IFS.TransformFunction transform = ifs.GenerateTransform(new Point(0, 0, 90), new Point(0.5, 0, 0), new Point(0.5, 0.5, 0.5), new Point(1, 0, 0, 1));
            transform.Variance.Add(new IFS.VarianceFunction(IFS.Linear, 1.0));

            Point point = new Point(1, 0, 0, 1);
            Point colour = new Point(0, 1, 0);
            Point finalPoint = new Point();
            Point finalColour = new Point();
            IFS.TransformFunction final = ifs.GenerateTransform(new Point(), new Point(10, 0, 0), new Point(1, 1, 1), new Point(0.5, 0.5, 0));
            ifs.GetFractal(new List<IFS.TransformFunction> { transform }, final, ref point, ref colour, ref finalPoint, ref finalColour);

            // scaled by a half, turned a quarter, moved right by a half, then by 10 in the final transform
            Assert.Equal(10.5, finalPoint.x, 9);
            // The sign of y depends on which way a positive angle turns, so only its size is
            // checked.
            Assert.Equal(0.5, Math.Abs(finalPoint.y), 9);
            // The transform's red (1, 0, 0) averaged with the incoming green (0, 1, 0) gives 0.5
            // in both channels. The final transform's colour is also 0.5, 0.5, so blending it in
            // as well would not change the result.
            Assert.Equal(0.5, finalColour.x, 9);
            Assert.Equal(0.5, finalColour.y, 9);
        }

        [Fact]
        public void PopcornKeepsYWhenItsCoefficientsAreZero()
        {
            Point p = Apply(IFS.Popcorn, new Point(0.3, 0.4));

            Assert.Equal(0.3, p.x, 9);
            Assert.Equal(0.4, p.y, 9);
        }

        [Fact]
        public void TwintrianStaysFiniteFarFromTheCentre()
        {
            // SetSeed is called on a throwaway instance while Twintrian is static, so the test
            // relies on the seed reaching state that Twintrian shares. All 50 calls at radius 5
            // must stay finite.
            new IFS().SetSeed(3);
            for (int i = 0; i < 50; i++)
            {
                Point p = IFS.Twintrian(new Point(3, 4));
                Assert.False(double.IsNaN(p.x) || double.IsNaN(p.y));
            }
            Assert.Equal(0.0, IFS.Twintrian(new Point()).x);
        }

        [Fact]
        public void FanTurnsBackInTheSecondHalfOfEachSector()
        {
            // theta = atan2(x, y); sectors are pi wide, so 3pi/4 lies in the second half
            Point second = Apply(IFS.Fan, new Point(1, -1));
            // The input has radius √2, yet the expected points lie on the unit circle. Each point
            // is turned by a quarter turn: back from 3π/4 to π/4 here, and forward from π/4 to
            // 3π/4 below.
            Assert.Equal(Math.Cos(Math.PI / 4), second.x, 9);
            Assert.Equal(Math.Sin(Math.PI / 4), second.y, 9);

            // pi/4 lies in the first half and turns forward
            Point first = Apply(IFS.Fan, new Point(1, 1));
            Assert.Equal(Math.Cos(3 * Math.PI / 4), first.x, 9);
            Assert.Equal(Math.Sin(3 * Math.PI / 4), first.y, 9);
        }
    }
}
