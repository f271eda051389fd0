/*
 * Evaluates the zero-mean normal density, in one dimension and in two with the same deviation on
 * each axis; deviation is squared into the variance first, so x = 0 with deviation 1 gives 1/√(2π)
 * ≈ 0.399.
 */
using System;
namespace ca.talvetec.math
{
    public static class Gaussian
    {
        public static double GetValue(double x, double deviation)
        {
            deviation *= deviation;

            return 1.0 / Math.Sqrt(2.0 * Math.PI * deviation) * Math.Exp(-((x * x) / (2.0 * deviation)));
        }

        public static double GetValue(double x, double y, double deviation)
        {
            deviation *= deviation;

            return 1.0 / (2.0 * Math.PI * deviation) * Math.Exp(-(((x * x) + (y * y)) / (2.0 * deviation)));
        }
    }
}
