/*
 * Builds fractal noise by summing several octaves of one seeded Perlin generator: each octave
 * samples Perlin at the coordinates times a growing scale and adds it with a shrinking weight.
 * GetNoise sums signed values, maps the sum through 0.5 + 0.5 * sum and clamps it to [0, 1], while
 * GetTurbulence sums absolute values and clamps only above 1. Both come in a form with one weight
 * factor for every octave and a form taking an array of per-octave factors.
 */
using System;

namespace ca.talvetec.math.noise
{
    public class FBM
    {
        private Perlin mPerlin;

        public FBM()
        {
            this.mPerlin = new Perlin();
            this.SetSeed(0);
        }

        public FBM(uint seed)
        {
            this.mPerlin = new Perlin();
            this.SetSeed(seed);
        }

        public uint GetSeed()
        {
            return this.mPerlin.GetSeed();
        }

        public void SetSeed(uint seed)
        {
            this.mPerlin.SetSeed(seed);
        }

        public double GetNoise(double x, double y, double z)
        {
            // Four octaves at scales 2, 4, 8 and 16 with weights 1, 0.5, 0.25 and 0.125, so the
            // weights add up to 1.875.
            return this.GetNoise(x, y, z, 4, 2.0, 2.0, 0.5);
        }

        public double GetNoise(double x, double y, double z, int numIteration, double scale, double scaleMultiplier, double weight)
        {
            double accum = 0.0;
            double w = 1.0;

            // With numIteration zero the loop is skipped and the mapped result is 0.5.
            for (int i = 0; i < numIteration; ++i)
            {
                accum += w * this.mPerlin.GetNoise(x * scale, y * scale, z * scale);

                w *= weight;
                scale *= scaleMultiplier;
            }

            accum = 0.5 + (accum * 0.5);

            if (accum < 0.0)
            {
                return 0.0;
            }
            else if (accum > 1.0)
            {
                return 1.0;
            }
            
            return accum;
        }

        public double GetNoise(double x, double y, double z, int numIteration, double scale, double scaleMultiplier, double[] weight)
        {
            double accum = 0.0;
            double w = 1.0;

            for (int i = 0; i < numIteration; ++i)
            {
                accum += w * this.mPerlin.GetNoise(x * scale, y * scale, z * scale);

                // weight[i] is applied after octave i, so it sets the weight of octave i+1; the
                // array needs at least numIteration entries or indexing throws.
                w *= weight[i];
                scale *= scaleMultiplier;
            }

            accum = 0.5 + (accum * 0.5);

            if (accum < 0.0)
            {
                return 0.0;
            }
            else if (accum > 1.0)
            {
                return 1.0;
            }

            return accum;
        }

        public double GetTurbulence(double x, double y, double z, int numIteration, double scale, double scaleMultiplier, double weight)
        {
            double accum = 0.0;
            double w = 1.0;

            for (int i = 0; i < numIteration; ++i)
            {
                accum += w * Math.Abs(this.mPerlin.GetNoise(x * scale, y * scale, z * scale));

                w *= weight;
                scale *= scaleMultiplier;
            }

            // Absolute values keep the sum from going negative, so only the upper bound is
            // clamped; zero octaves give 0.
            if (accum > 1.0)
            {
                return 1.0;
            }

            return accum;
        }

        public double GetTurbulence(double x, double y, double z, int numIteration, double scale, double scaleMultiplier, double[] weight)
        {
            double accum = 0.0;
            double w = 1.0;

            for (int i = 0; i < numIteration; ++i)
            {
                accum += w * Math.Abs(this.mPerlin.GetNoise(x * scale, y * scale, z * scale));

                w *= weight[i];
                scale *= scaleMultiplier;
            }

            if (accum > 1.0)
            {
                return 1.0;
            }

            return accum;
        }
    }
}
