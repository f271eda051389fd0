/*
 * Modulates one SineWave by another at time t. FM, AM and PM each add carrier × deviation to the
 * wave's frequency, amplitude or phase, sample the wave, then restore the saved field so the
 * caller's wave keeps its setting.
 */
namespace ca.talvetec.math.wave {
	public static class Modulator {
		// F(t) = A sin( w(t) + p )
		// n(t) = m(t) * sin( w(0) + p(t) )

		// Frequency Modulation
		public static double FM(SineWave wave, SineWave carrier, double deviation, double t) {
			double result = 0.0;
			double temp_frequency = wave.Frequency;

			// m(t) = sin( w(t) + p )
			// result = F(m(t)) = A sin( w( m(t) ) + p )
			wave.Frequency = temp_frequency + (carrier.GetWave(t) * deviation);
			result = wave.GetWave(t);

			wave.Frequency = temp_frequency;

			return result;
		}

		// Amplitude Modulation
		public static double AM(SineWave wave, SineWave carrier, double deviation, double t) {
			double result = 0.0;
			double temp_amplitude = wave.Amplitude;

			// m(t) = A sin( w(t) + p )
			// result = F(m(t)) = B * ( A sin( w(t) + p ) )
			wave.Amplitude = temp_amplitude + (carrier.GetWave(t) * deviation);
			result = wave.GetWave(t);

			wave.Amplitude = temp_amplitude;

			return result;
		}

		// Phase Modulation
		public static double PM(SineWave wave, SineWave carrier, double deviation, double t) {
			double result = 0.0;
			double temp_phase = wave.Phase;

			// m(t) = sin( w(t) + p )
			// result = F(m(t)) = A sin( w(t) + p(m(t)) )
			wave.Phase = temp_phase + (carrier.GetWave(t) * deviation);
			result = wave.GetWave(t);

			wave.Phase = temp_phase;

			return result;
		}
	}
}
