/*
 * Produces one sample at time t of a periodic sine, triangle, sawtooth or square wave, scaled by
 * Amplitude and shifted by AmplitudeOffset; the second constructor copies a wave field by field.
 */
using System;

namespace ca.talvetec.math.wave
{
    public class SineWave
    {
        public enum WaveType
        {
            Sine,
            Triangle,
            Sawtooth,
            Square
        }

        public enum ModulationType
        {
            PM, AM, Mix, Sync, FM
        }

        public WaveType Wave;
        public ModulationType Modulation;

        public double Amplitude;
        public double AmplitudeOffset;
        public double Frequency;
        public double Phase;

        public SineWave()
        {
            Wave = WaveType.Sine;
            Modulation = ModulationType.Mix;
            Amplitude = 1.0;
            AmplitudeOffset = 0.0;
            Frequency = 1.0;
            Phase = 0.0;
        }

        public SineWave(SineWave sineWave)
        {
            Wave = sineWave.Wave;
            Modulation = sineWave.Modulation;
            Amplitude = sineWave.Amplitude;
            AmplitudeOffset = sineWave.AmplitudeOffset;
            Frequency = sineWave.Frequency;
            Phase = sineWave.Phase;
        }

        public double GetWave(double t)
        {
            // Phase is added to t before Frequency scales it, so Phase is in the same time units
            // as t.
            double x = t + Phase;
            double p = (Math.PI * 2) * x;
            
            switch (Wave)
            {
                case WaveType.Sine:
                    return (Amplitude * Math.Sin(Frequency * p)) + AmplitudeOffset;

                case WaveType.Triangle:
                    // Asin of the sine folds it into a straight ramp between −π/2 and π/2, and 2/π
                    // brings that ramp to −1..1.
                    return (Amplitude * (Math.Asin(Math.Sin(Frequency * p)) * (2.0 / Math.PI))) + AmplitudeOffset;

                case WaveType.Sawtooth:
                    // Frequency·x minus its nearest integer lies in −0.5..0.5, and doubling gives
                    // −1..1; with t = 0.25, Frequency 1 and no phase, this is 2·(0.25 − 0) = 0.5.
                    return (Amplitude * (2.0 * ((Frequency * x) - Math.Floor((Frequency * x) + 0.5)))) + AmplitudeOffset;

                case WaveType.Square:
                    // A sine of exactly 0 counts as the high half.
                    return (Math.Sin(Frequency * p) < 0 ? -Amplitude : Amplitude) + AmplitudeOffset;

                default:
                    return 0.0;
            }
        }
    }
}
