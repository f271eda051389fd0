/*
 * Seeded three-dimensional gradient noise. SetSeed shuffles 0..255 into a doubled 512-entry table,
 * and the constructor seeds with 0 so the table is filled before any lookup. GetNoise hashes the
 * eight corners of the point's unit cell through that table, takes each corner's gradient against
 * the offset to the point, and blends the eight values with faded weights.
 */
using System;
using ca.talvetec.math.random;

namespace ca.talvetec.math.noise
{
    /// <summary>
    /// Improved (2002) Perlin gradient noise in three dimensions.
    /// The permutation table is a shuffle of 0..255 made from the seed, so the same seed gives the same noise.
    /// </summary>
    public class Perlin
    {
        private uint mSeed;
        /// <summary>
        /// The largest index GetNoise reaches is p[BB + 1], at most 255 + 255 + 1 = 511, so 512
        /// entries suffice.
        /// </summary>
        private int[] mPermutation;

        private static double Fade(double t)
        {
            // 6t^5 - 15t^4 + 10t^3 maps 0 to 0 and 1 to 1 with zero slope and curvature at both
            // ends, so neighbouring cells join smoothly; t = 0.5 gives 0.5.
            return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
        }

        private static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        private static double Gradient(int hash, double x, double y, double z)
        {
            // The low four bits pick one of twelve edge directions (12..15 repeat four of them).
            // For hash 5, u = x, v = z and the result is -x + z.
            int h = hash & 15;
            double u = h < 8 ? x : y;
            double v = h < 4 ? y : (h == 12 || h == 14 ? x : z);

            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }

        public Perlin()
        {
            this.mPermutation = new int[512];
            this.SetSeed(0);
        }

        public uint GetSeed()
        {
            return this.mSeed;
        }

        public void SetSeed(uint seed)
        {
            this.mSeed = seed;

            Rand rand = new Rand();
            rand.Seed(seed);

            for (int i = 0; i < 256; i++)
            {
                this.mPermutation[i] = i;
            }

            // Fisher-Yates shuffle, then repeat the table so lookups can run past 255
            for (int i = 255; i > 0; i--)
            {
                int j = rand.Random(0, i);
                int swap = this.mPermutation[i];
                this.mPermutation[i] = this.mPermutation[j];
                this.mPermutation[j] = swap;
            }

            for (int i = 0; i < 256; i++)
            {
                this.mPermutation[256 + i] = this.mPermutation[i];
            }
        }

        /// <summary>
        /// Noise value at a point, roughly -1..1 and 0 at every whole-number lattice point
        /// </summary>
        public double GetNoise(double x, double y, double z)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            double fz = Math.Floor(z);

            // Masking wraps negatives too (-1 & 255 = 255), so the noise repeats every 256 units.
            int X = (int)fx & 255;
            int Y = (int)fy & 255;
            int Z = (int)fz & 255;

            x -= fx;
            y -= fy;
            z -= fz;

            double u = Fade(x);
            double v = Fade(y);
            double w = Fade(z);

            int[] p = this.mPermutation;
            // A and B hash the x and x + 1 columns; adding Z and then 1 steps to the z + 1 corner.
            int A = p[X] + Y;
            int AA = p[A] + Z;
            int AB = p[A + 1] + Z;
            int B = p[X + 1] + Y;
            int BA = p[B] + Z;
            int BB = p[B + 1] + Z;

            // Blends along x first, then y, then z.
            return Lerp(w,
                Lerp(v,
                    Lerp(u, Gradient(p[AA], x, y, z), Gradient(p[BA], x - 1, y, z)),
                    Lerp(u, Gradient(p[AB], x, y - 1, z), Gradient(p[BB], x - 1, y - 1, z))),
                Lerp(v,
                    Lerp(u, Gradient(p[AA + 1], x, y, z - 1), Gradient(p[BA + 1], x - 1, y, z - 1)),
                    Lerp(u, Gradient(p[AB + 1], x, y - 1, z - 1), Gradient(p[BB + 1], x - 1, y - 1, z - 1))));
        }
    }
}
