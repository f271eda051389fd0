/*
 * Checks the seeded fractal noise directly through FBM and as the source of Heightmap terrain. The
 * checks cover determinism, range, smoothness and spread.
 */
namespace ca.talvetec.tests.math
{
    using System;
    using ca.talvetec.math.noise;
    using ca.talvetec.renderer.shape;
    using Xunit;

    public class NoiseTest
    {
        /// <summary>
        /// Creates an 8 × 8 heightmap and reads back the height of each of its 64 vertices. Point
        /// holds x, y, z per vertex, so each height sits at index i × 3 + 1.
        /// </summary>
        private static double[] Heights(uint seed)
        {
            Heightmap map = new Heightmap();
            map.NoiseSeed = seed;
            map.NoiseNumIteration = 4;
            map.NoiseScale = 4.0;
            map.NoiseMultiplier = 2.0;
            map.NoiseWeight = 0.5;
            map.Create(8, 8);

            double[] heights = new double[64];
            for (int i = 0; i < 64; i++)
            {
                heights[i] = map.Point[i * 3 + 1];
            }
            return heights;
        }

        [Fact]
        public void HeightmapTerrainComesFromSeededFbm()
        {
            double[] a = Heights(7);
            double[] again = Heights(7);
            double[] other = Heights(8);

            Assert.Equal(a, again);
            Assert.NotEqual(a, other);
            Assert.All(a, h => Assert.InRange(h, 0.0, 1.0));

            double min = 1, max = 0;
            foreach (double h in a)
            {
                min = Math.Min(min, h);
                max = Math.Max(max, h);
            }
            Assert.True(max - min > 0.1, "the terrain is flat");
        }

        [Fact]
        public void FbmIsSmoothAndCentredOnTheLattice()
        {
            FBM fbm = new FBM(12345);
            Assert.Equal(12345u, fbm.GetSeed());

            // gradient noise is 0 on every lattice point, which maps to 0.5
            Assert.Equal(0.5, fbm.GetNoise(1, 2, 3), 12);

            double sum = 0;
            double sumSquares = 0;
            for (int i = 0; i < 1000; i++)
            {
                double x = i * 0.0137;
                double value = fbm.GetNoise(x, 0.3, 0.7);
                // Moving x by 0.0001 may change the value by at most 0.01, which rules out jumps
                // between neighbouring samples.
                Assert.InRange(Math.Abs(value - fbm.GetNoise(x + 0.0001, 0.3, 0.7)), 0.0, 0.01);
                sum += value;
                sumSquares += value * value;
            }
            // Over 1000 samples spread along x up to about 13.7, the mean must stay near the 0.5
            // midpoint and the variance must exceed 0.001.
            double mean = sum / 1000;
            Assert.InRange(mean, 0.4, 0.6);
            Assert.True(sumSquares / 1000 - mean * mean > 0.001, "the noise does not vary");

            double turbulence = fbm.GetTurbulence(0.3, 0.6, 0.9, 4, 2.0, 2.0, 0.5);
            Assert.InRange(turbulence, 0.0, 1.0);
        }
    }
}
