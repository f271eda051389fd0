/*
 * Builds and runs a randomized iterated function system. GenerateTransform turns random or given
 * rotation, translation, scale and colour values into a 4x4 Matrix wrapped in a TransformFunction.
 * GetFractal does one chaos-game step: it picks one transform by weighted probability, applies it
 * to the running point and colour, then copies the result into separate output values and applies
 * an optional final transform to those. The static variation functions are plugged into a
 * TransformFunction's Variance list as weighted nonlinear warps. The variations draw from the
 * static Random generator, which all IFS instances share, so SetSeed on any instance reseeds it
 * for all of them.
 */
using System;
using System.Collections.Generic;
using ca.talvetec.math.random;

namespace ca.talvetec.math.fractal
{
    public class IFS
    {
        /// <summary>
        /// Per-instance generator used for building transforms, random start points and choosing a
        /// transform in GetFractal.
        /// </summary>
        private Rand mRandom;

        public IFS()
        {
            mRandom = new Rand();
        }
        
        /// <summary>
        /// Seeds both the instance generator and the shared static one, so a run repeats only if
        /// every consumer draws in the same order after this call.
        /// </summary>
        public void SetSeed(uint seed)
        {
            mRandom.Seed(seed);
            
            Random.Seed(seed);
        }
        
        /// <summary>
        /// Defaults: rotation between 0 and 360 on each axis, translation between -1 and 1, scale
        /// between 0.2 and 1, and colour components between 0 and 1.
        /// </summary>
        public TransformFunction GenerateTransform()
        {
            return GenerateTransform(new Point(), new Point(360, 360, 360), new Point(-1, -1, -1), new Point(1, 1, 1), new Point(0.2, 0.2, 0.2), new Point(1, 1, 1), new Point(0, 0, 0), new Point(1, 1, 1));
        }
        
        /// <summary>
        /// Each component is drawn independently from mRandom between the matching min and max, in
        /// a fixed order (rotation, translation, scale, colour). Reordering these draws changes
        /// which transform a given seed produces.
        /// </summary>
        public TransformFunction GenerateTransform(Point minRotation, Point maxRotation, Point minTranslation, Point maxTranslation, Point minScale, Point maxScale, Point minColour, Point maxColour)
        {
            Point rotation = new Point();
            rotation.x = mRandom.Probability(minRotation.x, maxRotation.x);
            rotation.y = mRandom.Probability(minRotation.y, maxRotation.y);
            rotation.z = mRandom.Probability(minRotation.z, maxRotation.z);
            
            Point translation = new Point();
            translation.x = mRandom.Probability(minTranslation.x, maxTranslation.x);
            translation.y = mRandom.Probability(minTranslation.y, maxTranslation.y);
            translation.z = mRandom.Probability(minTranslation.z, maxTranslation.z);
            
            Point scale = new Point();
            scale.x = mRandom.Probability(minScale.x, maxScale.x);
            scale.y = mRandom.Probability(minScale.y, maxScale.y);
            scale.z = mRandom.Probability(minScale.z, maxScale.z);
            
            Point colour = new Point();
            colour.x = mRandom.Probability(minColour.x, maxColour.x);
            colour.y = mRandom.Probability(minColour.y, maxColour.y);
            colour.z = mRandom.Probability(minColour.z, maxColour.z);
            // Colour also draws w, so four draws are taken here against three for the other
            // values.
            colour.w = mRandom.Probability(minColour.w, maxColour.w);
            
            return GenerateTransform(rotation, translation, scale, colour);
        }
        
        public TransformFunction GenerateTransform(Point rotation, Point translation, Point scale, Point colour)
        {
            // The steps run in the order rotate, scale, translate on one matrix; how each call
            // combines with what is already there is decided by Matrix, so changing the order can
            // change the result.
            Matrix matrix = new Matrix(4, 4);
            
            // Create rotation matrix
            matrix.Rotate(rotation.x, rotation.y, rotation.z);
            
            // Create the scale matrix
            matrix.Scale(scale.x, scale.y, scale.z);
            
            // Translate it
            matrix.Translate(translation.x, translation.y, translation.z);
            
            // The constructor sets Probability to 1 and an empty Variance list, so a new transform
            // behaves as a plain affine map until variations are added.
            return new TransformFunction(matrix) { Colour = colour };
        }
        
        /// <summary>
        /// Draws x, y, z and w in that order from the instance generator, with no range arguments,
        /// to seed the chaos game.
        /// </summary>
        public Point GenerateRandomPoint()
        {
            return new Point()
            {
                x = mRandom.Probability(),
                y = mRandom.Probability(),
                z = mRandom.Probability(),
                w = mRandom.Probability()
            };
        }
        
        /// <summary>
        /// Roulette-wheel selection: sums all weights, scales one draw by that total, then walks
        /// the running sum until it reaches the draw. With weights 1, 2, 1 the total is 4; a scaled
        /// value of 2.5 passes 1 and stops at 3, choosing index 1. point and colour carry state
        /// between calls; finalPoint and finalColour are outputs rebuilt each call.
        /// </summary>
        public void GetFractal(List<TransformFunction> transform, TransformFunction finalTransform, ref Point point, ref Point colour, ref Point finalPoint, ref Point finalColour)
        {
            // Calculate probabilistic sum
            int i;
            int transformCount = transform.Count;
            
            // With an empty list no transform is applied and point and colour pass through
            // unchanged.
            if (transformCount > 0)
            {
                double probSum = 0;
                for (i = 0; i < transformCount; ++i)
                {
                    probSum += transform[i].Probability;
                }
                
                // Now go through and figure out which one index to mix
                double val = mRandom.Probability() * probSum;
                
                probSum = 0;
                for (i = 0; i < transformCount; ++i)
                {
                    probSum += transform[i].Probability;
                    // The last-index check forces a choice even if rounding leaves the running sum
                    // just below val, so i always stays in range.
                    if (probSum >= val || i == (transformCount - 1))
                        break;
                }
                
                // Finally transform
                transform[i].Transform(ref point, ref colour);
            }
            
            // Transform the final point
            finalPoint.x = point.x;
            // Only x and y are copied, w is fixed at 1, and z of finalPoint keeps whatever the
            // caller passed in.
            finalPoint.y = point.y;
            finalPoint.w = 1;
            
            finalColour.x = colour.x;
            finalColour.y = colour.y;
            finalColour.z = colour.z;
            
            // The final transform works on the copies, so it shapes the output without feeding
            // back into the next iteration.
            if (finalTransform != null)
                finalTransform.Transform(ref finalPoint, ref finalColour);
        }
        
        /// <summary>
        /// Signature shared by every variation below: takes a point and returns a new warped point.
        /// </summary>
        public delegate Point Transform(Point point);
        
        /// <summary>
        /// Pairs a variation with its blending weight; the copy constructor shares the same
        /// delegate.
        /// </summary>
        public class VarianceFunction
        {
            public VarianceFunction()
            {
            }
            
            public VarianceFunction(Transform function, double weight)
            {
                Function = function;
                Weight = weight;
            }
            
            public VarianceFunction(VarianceFunction varianceFunction)
            {
                Function = varianceFunction.Function;
                Weight = varianceFunction.Weight;
            }
            
            public Transform Function;
            public double Weight;
        }

        public class TransformFunction
        {
            /// <summary>
            /// Leaves Matrix, Colour and Variance unassigned, so Variance must be set before
            /// Transform is called because Transform reads Variance.Count.
            /// </summary>
            public TransformFunction()
            {
                Probability = 1;
            }
            
            public TransformFunction(Matrix matrix)
            {
                Matrix = matrix;
                Probability = 1;

                Colour = new Point();
                Variance = new List<VarianceFunction>();
            }
                        
            /// <summary>
            /// Applies the matrix first, then, if any variations exist, replaces x and y with the
            /// weighted sum of every variation applied to the matrix output; z and w keep the
            /// matrix result. Each variation sees the same input, not the previous variation's
            /// output.
            /// </summary>
            public void Transform(ref Point point, ref Point colour)
            {
                // Transform it with the base matrix first
                point = point * Matrix;
                
                int count = Variance.Count;
                if (count > 0)
                {
                    Point pointOut = new Point();
                    
                    // Mix it
                    for (int i = 0; i < count; ++i)
                        pointOut += Variance[i].Function(point) * Variance[i].Weight;
                    
                    point.x = pointOut.x;
                    point.y = pointOut.y;
                }
                
                // Update the colour right away
                colour.x = (colour.x + Colour.x) * 0.5;
                // Each call moves the colour halfway toward this transform's Colour: 0.2 against
                // 0.6 gives 0.4. Repeated choices therefore blend recent transforms' colours,
                // weighting the latest most.
                colour.y = (colour.y + Colour.y) * 0.5;
                colour.z = (colour.z + Colour.z) * 0.5;
            }
            
            public double Probability;
            public Matrix Matrix;
            public Point Colour;
            public List<VarianceFunction> Variance;
        }
        
        /// <summary>
        /// Static and shared by every instance and every variation, so variation output depends on
        /// the order of all draws made through it.
        /// </summary>
        private static Rand Random = new Rand();

        public static Point Linear(Point point)
        {
            return point;
        }

        public static Point Sinusodial(Point point)
        {
            // Only x and y are produced here and in most variations below, since Transform keeps
            // just x and y from the mixed result.
            return new Point(Math.Sin(point.x), Math.Sin(point.y));
        }

        public static Point Spherical(Point point)
        {
            // Scales by 1/r²: (2, 0) gives r 2, scale 0.25, result (0.5, 0). The origin is
            // returned as is to avoid dividing by zero.
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            if (r == 0) return point;
            double scale = 1 / (r * r);

            return new Point(scale * point.x, scale * point.y);
        }

        public static Point Swirl(Point point)
        {
            // Rotates the point by an angle equal to r², so points further out twist more.
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            r = r * r;
            double sin = Math.Sin(r);
            double cos = Math.Cos(r);            

            return new Point(point.x * sin - point.y * cos, point.x * cos + point.y * sin);
        }

        public static Point Horseshoe(Point point)
        {
            // Computes (x² - y², 2xy)/r; for (1, 1) r is √2 and the result is (0, √2). The origin
            // is returned unchanged.
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            if (r == 0) return point;
            double scale = 1.0 / r;

            return new Point(scale * ((point.x - point.y) * (point.x + point.y)), scale * (2 * point.x * point.y));
        }

        public static Point Polar(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y *
            point.y);
            // Atan2 receives x first here and in the variations below, so theta is measured from
            // the positive y axis, not the x axis. Result is (theta/π, r - 1).
            double theta = Math.Atan2(point.x, point.y);

            return new Point(theta / Math.PI, r - 1);
        }

        public static Point Handkerchief(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double theta = Math.Atan2(point.x, point.y);

            return new Point(r * (Math.Sin(theta + r)), r * (Math.Cos(theta - r)));
        }

        public static Point Heart(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double theta = Math.Atan2(point.x, point.y);
            // The angle fed to sin and cos is theta times r, so the spread grows with distance.
            double s = theta * r;

            return new Point(r * Math.Sin(s), r * (-Math.Cos(s)));
        }

        public static Point Disc(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double theta = Math.Atan2(point.x, point.y);
            // t lies in [-1, 1] because theta is in [-π, π].
            double t = theta / Math.PI;
            double s = Math.PI * r;
            return new Point(t * Math.Sin(s), t * Math.Cos(s));
        }

        public static Point Spiral(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            // Returns the origin unchanged before 1/r is taken.
            if (r == 0) return point;
            double theta = Math.Atan2(point.x, point.y);
            double scale = 1.0 / r;

            return new Point(scale * (Math.Cos(theta) + Math.Sin(r)), scale * (Math.Sin(theta) - Math.Cos(r)));
        }

        public static Point Hyperbolic(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            // Guards the origin before dividing by r.
            if (r == 0) return point;
            double theta = Math.Atan2(point.x, point.y);

            return new Point(Math.Sin(theta) / r, r * Math.Cos(theta));
        }

        public static Point Diamond(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double theta = Math.Atan2(point.x, point.y);

            return new Point(Math.Sin(theta) * Math.Cos(r), Math.Cos(theta) * Math.Sin(r));
        }

        public static Point Ex(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double theta = Math.Atan2(point.x, point.y);

            double s = Math.Sin(theta + r);
            double t = Math.Cos(theta - r);
            // Cubes the two trig terms, then scales both by r.
            double p0 = Math.Pow(s, 3);
            double p1 = Math.Pow(t, 3);

            return new Point(r * p0, r * p1);
        }

        public static Point Julia(Point point)
        {
            // Picks one of the two square roots by adding 0 or π to the half angle, depending on
            // the shared generator's draw.
            double rnd = Random.Random(1) == 0 ? 0 : Math.PI;
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double c = Math.Atan2(point.x, point.y) * 0.5 + rnd;
            double s = Math.Sqrt(r);

            return new Point(s * Math.Cos(c), s * Math.Sin(c));
        }

        public static Point Bent(Point point)
        {
            // Negative x is doubled and negative y halved; the final else is reached only when a
            // comparison fails, as with NaN coordinates.
            if (point.x >= 0 && point.y >= 0)
                return point;
            else if (point.x < 0 && point.y >= 0)
                return new Point(2 * point.x, point.y);
            else if (point.x >= 0 && point.y < 0)
                return new Point(point.x, point.y * 0.5);
            else if (point.x < 0 && point.y < 0)
                return new Point(2 * point.x, point.y * 0.5);
            else
                return point;
        }

        public static Point Waves(Point point)
        {
            // With _b and _e both 0 the sine terms vanish and the input is returned in value.
            double _b = 0.0;
            double _c = 1.0;
            double _e = 0.0;
            double _f = 1.0;

            return new Point(point.x + (_b * Math.Sin(point.y / (_c * _c))), point.y + (_e * Math.Sin(point.x / (_f * _f))));
        }

        public static Point Fisheye(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            // Same scale as Eyefish, 2/(r + 1), but the output swaps x and y.
            double s = 2.0 / (r + 1.0);

            return new Point(s * point.y, s * point.x);
        }

        public static Point Popcorn(Point point)
        {
            // With _c and _f both 0, finite input comes back unchanged.
            double _c = 0.0;
            double _f = 0.0;

            return new Point(point.x + _c * Math.Sin(Math.Tan(3 * point.y)), point.y + _f * Math.Sin(Math.Tan(3 * point.x)));
        }

        public static Point Exponential(Point point)
        {
            // Maps x to a radius e^(x-1) and y to an angle π·y.
            double _x = Math.Exp(point.x - 1);

            return new Point(_x * Math.Cos(Math.PI * point.y), _x * Math.Sin(Math.PI * point.y));
        }

        public static Point Power(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double theta = Math.Atan2(point.x, point.y);
            // Radius becomes r raised to sin(theta), keeping the direction theta.
            double x = Math.Pow(r, Math.Sin(theta));

            return new Point(x * Math.Cos(theta), x * Math.Sin(theta));
        }

        public static Point Cosine(Point point)
        {
            return new Point(Math.Cos(Math.PI * point.x) * Math.Cosh(point.y), -Math.Sin(Math.PI * point.x) * Math.Sinh(point.y));
        }

        public static Point Rings(Point point)
        {
            double _c = 1.0;
            // With _c at 1, dx is 1 and the expression reduces to ((r + 1) mod 2) - 1; r 2.5 gives
            // 3.5 mod 2 = 1.5, so r2 is 0.5.
            double dx = _c * _c;
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double theta = Math.Atan2(point.x, point.y);
            double r2 = ((r + dx) % (2 * (dx * dx))) - (dx) + (r * (1 - dx));

            return new Point(r2 * Math.Cos(theta), r2 * Math.Sin(theta));
        }

        public static Point Fan(Point point)
        {
            double _c = 1.0;
            double _f = 0.0;
            double dx = _c * _c;
            double theta = Math.Atan2(point.x, point.y);
            // dx2 is π/2 here, so the branch compares theta mod π with π/2 and rotates by minus or
            // plus π/2 onto the unit circle.
            double dx2 = Math.PI * dx * 0.5;

            if (dx2 == 0) return point;

            if ((theta + _f) % (2 * dx2) > dx2)
                return new Point(Math.Cos(theta - dx2), Math.Sin(theta - dx2));
            else
                return new Point(Math.Cos(theta + dx2), Math.Sin(theta + dx2));
        }

        public static Point Eyefish(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double s = 2.0 / (r + 1.0);

            // Scales by 2/(r + 1) without swapping; (1, 0) gives s 1 and returns (1, 0).
            return new Point(s * point.x, s * point.y);
        }

        public static Point Bubble(Point point)
        {
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            // For (2, 0), r² is 4 and s is 0.5, giving (1, 0).
            double s = 4.0 / (r * r + 4.0);

            return new Point(s * point.x, s * point.y);
        }

        public static Point Cylinder(Point point)
        {
            return new Point(Math.Sin(point.x), point.y);
        }

        public static Point Noise(Point point)
        {
            // Scales the input by a random factor and a random angle's cosine and sine.
            double rnd1 = Random.Probability();
            double rnd2 = Random.Probability();
            double rnd3 = 2 * Math.PI * rnd2;

            return new Point(rnd1 * (point.x * Math.Cos(rnd3)), rnd1 * (point.y * Math.Sin(rnd3)));
        }

        public static Point Blur(Point point)
        {
            double rnd1 = Random.Probability();
            double rnd2 = Random.Probability();
            double rnd3 = 2 * Math.PI * rnd2;

            // Ignores the input and returns a point from one random radius and one random angle.
            return new Point(rnd1 * Math.Cos(rnd3), rnd1 * Math.Sin(rnd3));
        }

        public static Point Gaussian(Point point)
        {
            double sum = 0.0;
            double rnd2 = Random.Probability();
            double rnd3 = 2 * Math.PI * rnd2;

            // The loop runs for i = 1, 2, 3, so three draws are summed before 2 is subtracted.
            for (int i = 1; i < 4; ++i)
                sum += Random.Probability();

            sum -= 2.0;
            return new Point(sum * Math.Cos(rnd3), sum * Math.Sin(rnd3));
        }

        public static Point Arch(Point point)
        {
            double _c = 1.0;
            double rnd1 = Random.Probability();
            double rnd2 = rnd1 * Math.PI * _c;
            double s = Math.Sin(rnd2);

            // Depends only on random draws, not on the input.
            return new Point(s, (s * s) / Math.Cos(rnd2));
        }

        public static Point Tangent(Point point)
        {
            double ny = Math.Cos(point.y);
            double nx = Math.Cos(point.x);

            // Returns the input when either cosine is zero, since both are used as divisors.
            if (ny == 0 || nx == 0) return point;

            return new Point(Math.Sin(point.x) / ny, Math.Sin(point.y) / nx);
        }

        public static Point Square(Point point)
        {
            // Ignores the input; each coordinate is a draw minus 0.5.
            return new Point(Random.Probability() - 0.5, Random.Probability() - 0.5);
        }

        public static Point Rays(Point point)
        {
            double _c = 1.0;
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);

            // Guards r = 0 before dividing by r².
            if (r == 0) return point;

            double dx = _c * _c;
            double rnd = Random.Probability();
            double hx = dx * Math.Tan(rnd * Math.PI * _c) / (r * r);

            return new Point(hx * Math.Cos(point.x), hx * Math.Sin(point.y));
        }

        public static Point Blade(Point point)
        {
            double _c = 1.0;
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double rnd = Random.Probability();
            double rndc = rnd * r * _c;
            double s = Math.Sin(rndc);
            double c = Math.Cos(rndc);

            // Both outputs are built from x alone; y only contributes through r.
            return new Point(point.x * (c + s), point.x * (c - s));
        }

        public static Point Secant(Point point)
        {
            double _c = 1.0;
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double cr2 = _c * Math.Cos(_c * r);

            // Returns the input when the cosine is zero; otherwise keeps x and replaces y with
            // 1/cos(r).
            if (cr2 == 0) return point;

            return new Point(point.x, 1.0 / cr2);
        }

        public static Point Twintrian(Point point)
        {
            double _c = 1.0;
            double r = Math.Sqrt(point.x * point.x + point.y * point.y);
            double rnd = Random.Probability();
            double rndc = rnd * r * _c;
            double s = Math.Sin(rndc);
            double c = Math.Cos(rndc);

            // Skips s = 0 because Math.Log(0) is negative infinity.
            if (s == 0) return point;

            double log = Math.Log(s * s) + c;

            return new Point(point.x * log, point.x * (log - Math.PI * s));
        }

        public static Point Cross(Point point)
        {
            double s = point.x * point.x - point.y * point.y;
            
            if (s == 0) return point;
            
            // r is 1/|x² - y²|: (2, 1) gives s 3 and returns (2/3, 1/3). Points on the diagonals,
            // where s is 0, are returned unchanged.
            double r = Math.Sqrt(1 / (s * s));
            return new Point(r * point.x, r * point.y);
        }
    }
}
