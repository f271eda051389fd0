/*
 * A shader node that outputs a grey value from fractal noise. The noise is sampled at the pixel
 * coordinates shifted by Offset, with Offset.z as the third noise coordinate. Turbulence chooses
 * between the FBM turbulence call and the plain noise call, which take the same octave count,
 * starting scale, scale multiplier and weight.
 */
using ca.talvetec.math;
using ca.talvetec.math.noise;
using System.Collections.Generic;

namespace ca.talvetec.renderer.shader.software.shaders
{    
    public class ShaderPerlin : ShaderTreeItem
    {
        public FBM FBM;
        public Point Offset;
        public int NumIteration;
        public double Scale;
        public double ScaleMultiplier;
        public double Weight;
        public bool Turbulence;

        public ShaderPerlin()
        {
            FBM = new FBM();
            Offset = new Point();             
            NumIteration = 1;
            Scale = 2.0;
            ScaleMultiplier = 2.0;
            Weight = 0.5;
            Turbulence = false;
        }

        /// <summary>
        /// Reseeds the noise and sets the four tuning values; Offset and Turbulence keep whatever
        /// they held.
        /// </summary>
        public void Init(
            uint seed,
            int numIteration, 
            double scale, 
            double scaleMultiplier,
            double weight)
        {
            FBM.SetSeed(seed);
            NumIteration = numIteration;
            Scale = scale;
            ScaleMultiplier = scaleMultiplier;
            Weight = weight;
        }

        public override ca.talvetec.math.Point Process(double x, double y, List<Point> input)
        {
            double value;

            if(Turbulence == true)
            {
                value = FBM.GetTurbulence(
                    x + Offset.x,
                    y + Offset.y,
                    Offset.z,
                    NumIteration,
                    Scale,
                    ScaleMultiplier,
                    Weight);
            }
            else
            {
                value = FBM.GetNoise(
                x + Offset.x,
                y + Offset.y,
                Offset.z,
                NumIteration,
                Scale,
                ScaleMultiplier,
                Weight);
            }

            // The single noise value fills the first three components and the fourth is fixed at
            // 1, so every channel carries the same value.
            return new Point(value, value, value, 1);
        }
    }
}
