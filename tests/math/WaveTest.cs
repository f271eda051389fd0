namespace ca.talvetec.tests.math
{
    using ca.talvetec.math.wave;
    using Xunit;

    public class WaveTest
    {
        [Fact]
        public void OscillatorShapes()
        {
            SineWave wave = new SineWave();
            wave.Frequency = 2.0;
            wave.Amplitude = 0.5;

            // a quarter of a 2 Hz period is 0.125 s
            Assert.Equal(0.5, wave.GetWave(0.125), 9);
            wave.Wave = SineWave.WaveType.Triangle;
            Assert.Equal(0.5, wave.GetWave(0.125), 9);
            Assert.Equal(0.25, wave.GetWave(0.0625), 9);
            wave.Wave = SineWave.WaveType.Sawtooth;
            Assert.Equal(0.125, wave.GetWave(0.0625), 9);
            Assert.Equal(-0.125, wave.GetWave(0.4375), 9);
            wave.Wave = SineWave.WaveType.Square;
            Assert.Equal(0.5, wave.GetWave(0.1), 9);
            Assert.Equal(-0.5, wave.GetWave(0.3), 9);
        }

        [Fact]
        public void ModulationChangesTheSampleAndRestoresTheWave()
        {
            SineWave wave = new SineWave();
            SineWave carrier = new SineWave();
            carrier.Phase = 0.25; // carrier = cos, 1 at t = 0

            // AM: amplitude 1 + cos(pi/4) * 0.5 at an eighth of a period
            Assert.Equal((1 + 0.5 * System.Math.Cos(System.Math.PI / 4)) * System.Math.Sin(System.Math.PI / 4), Modulator.AM(wave, carrier, 0.5, 0.125), 9);
            // PM: phase shifted by a quarter turn at t = 0
            Assert.Equal(1.0, Modulator.PM(wave, carrier, 0.25, 0.0), 9);
            // FM: frequency 1 + cos(pi/3) * 0.5 at t = 1/6
            Assert.Equal(System.Math.Sin(2 * System.Math.PI * 1.25 / 6.0), Modulator.FM(wave, carrier, 0.5, 1.0 / 6.0), 9);

            Assert.Equal(1.0, wave.Amplitude);
            Assert.Equal(0.0, wave.Phase);
            Assert.Equal(1.0, wave.Frequency);
        }

        [Fact]
        public void AdsrEnvelope()
        {
            ADSR adsr = new ADSR();

            // the default has no attack, so it starts at full level
            Assert.Equal(1.0, adsr.GetEnvelope(0.0), 9);
            Assert.Equal(0.75, adsr.GetEnvelope(0.25), 9);
            Assert.Equal(0.25, adsr.GetEnvelope(0.55), 9);
            Assert.Equal(0.0, adsr.GetEnvelope(0.7), 9);

            ADSR slow = new ADSR(0.2, 0.2, 0.5, 0.2);
            Assert.Equal(0.0, slow.GetEnvelope(0.0), 9);
            Assert.Equal(0.5, slow.GetEnvelope(0.1), 9);
            Assert.Equal(1.0, slow.GetEnvelope(0.2), 9);
            Assert.Equal(0.5, slow.GetEnvelope(0.4), 9);

            // a quarter into the decay, times the sine's peak
            Assert.Equal(0.875, slow.GetWave(0.25, new SineWave()), 9);
        }
    }
}
