/*
 * Shades one pixel of a sky by marching a view ray through a spherical shell and summing Rayleigh
 * and Mie scattered light. Each setter recomputes every derived constant that depends on the value
 * it changed, so the setters can be called in any order. Process turns the pixel coordinates into
 * a ray, finds where the ray meets the outer sphere and samples points along that segment. It then
 * applies the phase functions and an exposure curve. Pixels whose ray misses the shell pass the
 * first input colour through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ca.talvetec.math;
using ca.talvetec.math.intersection;

namespace ca.talvetec.renderer.shader.software.shaders
{
    public class ShaderAtmosphere : ShaderTreeItem
    {
        private Point mPosition;
        private Point mCentre;
        private double mInnerRadius;
        private double mOuterRadius;
        
        public Matrix ViewMatrix;
        public double FOV;

        private Point mLightPosition;
        private Point mLightColour;
        private double mLightIntensity;

        private double mRayleighCoefficient;
        private double mRayleighEccentricity;
        private double mMieCoefficient;
        private double mMieEccentricity;

        public int NumSamples;
        public double HeightDensity;
        public double Exposure;

        private Point mLightVector;
        private Point mInvWavelength;
        private double mKrESun;
        private double mKr4PI;
        private double mKmESun;
        private double mKm4PI;

        /// <summary>
        /// Returns a density-weighted factor from the cosine of an angle to the radial direction;
        /// the polynomial is evaluated in nested form inside the exponential.
        /// </summary>
        private double Scale(double cos)
        {
            double x = (1 - cos);
            return HeightDensity * Math.Exp(-0.00287 + x * (0.459 + x * (3.83 + x * (-6.80 + x * 5.25))));
        }

        /// <summary>
        /// g2 must be the square of g; the caller passes it in precomputed.
        /// </summary>
        private double GetMiePhase(double cos, double cos2, double g, double g2)
        {
            return 1.5 * ((1 - g2) / (2 + g2)) * (1 + cos2) / Math.Pow(1 + g2 - 2*g*cos, 1.5);
        }

        private double GetRayleighPhase(double cos2)
        {
            return 0.75 * (2 + 0.5 * cos2);
        }

        public ShaderAtmosphere()
            : base()
        {
            mPosition = new Point();
            ViewMatrix = new Matrix(4,4);
            FOV = 1;

            mCentre = new Point();

            mLightPosition = new Point();
            mLightColour = new Point();

            mLightVector = new Point();
            mInvWavelength = new Point();

            SetPosition(new Point(0, 1, 0));
            SetRadius(1);
            SetLightPosition(new Point(0, 10, 0));
            SetLightColour(new Point(0.65, 0.57, 0.475));
            SetLightIntensity(20);
            SetRayleigh(0.0025, 0);
            SetMie(0.001, -0.99);
            HeightDensity = 0.25;
            Exposure = 2;
            NumSamples = 5;
        }

        public override Point Process(double x, double y, List<Point> input)
        {
            // Calculate the view normal
            Point viewNormal = new Point();
            // Shifting x and y by 0.5 makes the pixel at 0.5, 0.5 look straight along z, and a
            // larger FOV makes the rays of off-centre pixels lean less.
            viewNormal.x = x - 0.5;
            viewNormal.y = y - 0.5;
            viewNormal.z = FOV;
            viewNormal.Normalize();
            
            viewNormal = ViewMatrix.ApplyRotation(viewNormal);

            // Test intersection with the atmosphere
            Point intA, intB;
            if (Intersect.RaySphere(mPosition, viewNormal, mCentre, mOuterRadius, out intA, out intB))
            {
                Point start = intA;
                Point end = intB;

                // Calculate distance to planet
                double distance2Planet = mPosition.Distance(mCentre);

                // Is the camera inside the atmosphere?
                bool inside = distance2Planet < mOuterRadius;

                // From inside the shell, the segment runs from the camera to intA instead of
                // between the two hits.
                if (inside)
                {
                    start = mPosition;
                    end = intA;
                }

                // Calculate the ray length of the sky.
                double rayLength = start.Distance(end);

                // Calculate the check length within the atmosphere
                double scaleWidth = (1.0/(mOuterRadius - mInnerRadius));
                // With the default radius 1 the shell is 0.025 thick, so scaleWidth is 40 and,
                // with HeightDensity 0.25, scaleInverse is 160.
                double scaleInverse = scaleWidth / HeightDensity;

                // Calculate the scattering depth
                distance2Planet = start.Magnitude();
                // Outside the shell the start lies on the outer sphere, so dividing by
                // mOuterRadius normalizes it just as dividing by its own length does inside; the
                // result is the cosine between the ray and the start's radial direction.
                double rayScale = viewNormal.Dot(start) / (inside ? distance2Planet : mOuterRadius);
                // The outside branch is the inside formula taken at the outer radius: scaleInverse
                // times (inner - outer) simplifies to -1 / HeightDensity, which is e^-4 with the
                // defaults.
                double scaleDepth = inside ? Math.Exp(scaleInverse * (mInnerRadius - distance2Planet)) : Math.Exp(-1 / HeightDensity);
                double scaleScattering = scaleDepth * Scale(rayScale);

                // Calculate the sample stepping
                double stepLength = rayLength / NumSamples;
                double delta = stepLength * scaleWidth;
                Point vec = viewNormal * stepLength;
                // Samples sit at the middle of each step: a ray 0.1 long with 5 samples steps by
                // 0.02 and takes its first sample at 0.01.
                Point sampler = start + vec * 0.5;

                Point sum = new Point();

                // Calculate the atmosphere
                for (int i = 0; i < NumSamples; i++)
                {
                    distance2Planet = sampler.Magnitude();
                    double scaledDepth = Math.Exp(scaleInverse * (mInnerRadius - distance2Planet));
                    double rayLightScale = mLightVector.Dot(sampler) / distance2Planet;
                    double rayCameraScale = viewNormal.Dot(sampler) / distance2Planet;
                    // Optical depth combines the depth at the entry point with the density at this
                    // sample times the difference between the light-path and camera-path factors.
                    double depth = scaleScattering + scaledDepth * (Scale(rayLightScale) - Scale(rayCameraScale));

                    // Each channel is attenuated by its own extinction, with the Rayleigh part
                    // scaled by that channel's inverse-wavelength term.
                    Point light = new Point(
                        Math.Exp(-depth * ((mInvWavelength.x * mKr4PI) + mKm4PI)),
                        Math.Exp(-depth * ((mInvWavelength.y * mKr4PI) + mKm4PI)),
                        Math.Exp(-depth * ((mInvWavelength.z * mKr4PI) + mKm4PI))
                    );

                    // Each contribution is weighted by the local density and by the step length
                    // measured in shell thicknesses.
                    sum += light* (scaledDepth * delta);
                    sampler += vec;
                }

                //  Calculate wavelenght scattering
                Point colMie = sum * mKmESun;
                Point colRayleigh = sum * (mInvWavelength * mKrESun);

                // Do the final colour calculation
                double cos = mLightVector.Dot(viewNormal) / viewNormal.Magnitude();
                double cos2 = cos * cos;

                sum = colRayleigh * GetRayleighPhase(cos2) + colMie * GetMiePhase(cos, cos2, mMieEccentricity, mMieEccentricity * mMieEccentricity);
                // The exposure curve maps any non-negative sum into the range 0 to 1, approaching
                // 1 as the sum grows.
                sum.x = 1 - Math.Exp(-Exposure * sum.x);
                sum.y = 1 - Math.Exp(-Exposure * sum.y);
                sum.z = 1 - Math.Exp(-Exposure * sum.z);

                sum.w = Math.Max(Math.Max(sum.x, sum.y), sum.z);
                return sum;
            }

            if (input.Count > 0) return input[0];
            return new Point();
        }

        public void SetRadius(double radius)
        {
            mInnerRadius = radius;
            // The outer shell is 2.5 percent larger than the planet, so radius 1 gives 1.025.
            mOuterRadius = mInnerRadius + (mInnerRadius * 0.025);
        }

        public void SetPosition(Point position)
        {
            mPosition = position;
            mLightVector = (mLightPosition - mPosition).Normalize();
        }

        public void SetLightPosition(Point lightPosition)
        {
            mLightPosition = lightPosition;
            mLightVector = (mLightPosition - mPosition).Normalize();
        }

        public void SetLightColour(Point lightColour)
        {
            mLightColour = lightColour;
            // Each channel becomes the inverse fourth power of its value; 0.65 gives about 5.60.
            mInvWavelength = new Point(1.0/Math.Pow(mLightColour.x, 4), 1.0/Math.Pow(mLightColour.y, 4), 1.0/Math.Pow(mLightColour.z, 4));
        }

        public void SetLightIntensity(double lightIntensity)
        {
            mLightIntensity = lightIntensity;
            mKrESun = mRayleighCoefficient * mLightIntensity;
            mKmESun = mMieCoefficient * mLightIntensity;
        }

        public void SetRayleigh(double coefficient, double eccentricity)
        {
            mRayleighCoefficient = coefficient;
            mRayleighEccentricity = eccentricity;

            mKrESun = mRayleighCoefficient * mLightIntensity;
            mKr4PI = mRayleighCoefficient * 4 * Math.PI;
        }

        public void SetMie(double coefficient, double eccentricity)
        {
            mMieCoefficient = coefficient;
            mMieEccentricity = eccentricity;

            mKmESun = mMieCoefficient * mLightIntensity;
            mKm4PI = mMieCoefficient * 4 * Math.PI;
        }
    }
}
