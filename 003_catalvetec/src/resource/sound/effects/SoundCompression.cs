/*
 * Soft-clips samples beyond plus or minus Threshold by scaling the excess with a ratio, and
 * overrides the buffer-level Process, so notes play no part. In Dynamic mode the ratio is
 * recomputed from each block's peak.
 */
using System;

using ca.talvetec.resource.sound;

namespace ca.talvetec.resource.sound.effects
{
    public class SoundCompression : SoundEffect
    {
        public bool Dynamic;
        public double Threshold;
        public double Ratio;

        public SoundCompression()
        {
            Dynamic = false;
            Threshold = 0.3;
            Ratio = 0.5;
        }

        public override void Process(double[] input, double[] output, int size)
        {
            double ratio = Ratio;

            if (Dynamic)
            {
                double peak = 0.0f;
                double val = 0.0f;

                for (int i = 0; i < size; i++)
                {
                    val = Math.Abs(input[i]);
                    if (val > peak)
                    {
                        peak = val;
                    }
                }

                if (peak > Threshold)
                {
                    // Chosen so the peak lands exactly on 1: Threshold 0.3 and peak 1.5 give 0.7 /
                    // 1.2 ≈ 0.583, and 0.3 + 1.2 × 0.583 = 1.0.
                    ratio = (1 / (peak - Threshold)) * (1 - Threshold);
                }
            }

            for (int i = 0; i < size; i++)
            {
                // With Threshold 0.3 and Ratio 0.5, 0.9 becomes 0.6, -0.9 becomes -0.6 and 0.2
                // passes through unchanged.
                if (input[i] > Threshold)
                {
                    output[i] = Threshold + ((input[i] - Threshold) * ratio);
                }
                else if (input[i] < -Threshold)
                {
                    output[i] = -Threshold + ((input[i] + Threshold) * ratio);
                }
                else
                {
                    output[i] = input[i];
                }
            }
        }
    }
}
