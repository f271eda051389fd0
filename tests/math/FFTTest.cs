/*
 * Runs a forward transform on a pure cosine and checks which frequency bins light up. Then checks
 * that the inverse restores the input, and that a length that is not a power of two leaves the
 * output untouched.
 */
namespace ca.talvetec.tests.math
{
    using System;
    using ca.talvetec.math;
    using Xunit;

    public class FFTTest
    {
        [Fact]
        public void ForwardFindsTheFrequencyAndInverseGivesTheSignalBack()
        {
            // 8 complex samples of cos(2 pi k / 8), interleaved real / imaginary
            double[] signal = new double[16];
            for (int k = 0; k < 8; k++)
            {
                signal[k * 2] = Math.Cos(2.0 * Math.PI * k / 8.0);
            }

            double[] spectrum = new double[16];
            FFT fft = new FFT();
            fft.Forward(signal, spectrum);

            for (int bin = 0; bin < 8; bin++)
            {
                // A cosine at one cycle per 8 samples splits evenly into bin 1 and its mirror bin
                // 7. Each has magnitude N / 2 = 4, so the forward result is not divided by N.
                double magnitude = Math.Sqrt(spectrum[bin * 2] * spectrum[bin * 2] + spectrum[bin * 2 + 1] * spectrum[bin * 2 + 1]);
                Assert.Equal(bin == 1 || bin == 7 ? 4.0 : 0.0, magnitude, 9);
            }

            double[] back = new double[16];
            fft.Inverse(spectrum, back);
            for (int i = 0; i < 16; i++)
            {
                Assert.Equal(signal[i], back[i], 9);
            }
        }

        [Fact]
        public void LengthThatIsNotAPowerOfTwoIsLeftAlone()
        {
            double[] output = { 7, 7, 7, 7, 7, 7 };
            new FFT().Forward(new double[] { 1, 0, 1, 0, 1, 0 }, output);

            Assert.All(output, v => Assert.Equal(7.0, v));
        }
    }
}
