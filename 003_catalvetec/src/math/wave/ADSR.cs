/*
 * Shapes a sound with a piecewise-linear envelope over time t: a ramp from 0 to 1 across Attack, a
 * fall from 1 to Sustain across Decay, a fall from Sustain to 0 across Release, and 0 afterward.
 * Attack, Decay and Release are durations and Sustain is a level. GetWave multiplies a SineWave
 * sample by this envelope.
 */
namespace ca.talvetec.math.wave {
	/// <summary>
	/// Attack - Decay - Sustain - Release, or the API to make waves bounce!
	/// </summary>
	public class ADSR {
		public double Attack;
		public double Decay;
		public double Sustain;
		public double Release;

		/********************************************************
		* F(0)
		*/
		public ADSR() {
			Attack = 0.0;
			Decay = 0.5;
			Sustain = 0.5;
			Release = 0.1;
		}

		/********************************************************
		* F(0)
		* @param attack
		* @param decay
		* @param sustain
		* @param release
		*/
		public ADSR(double attack, double decay, double sustain, double release) {
			Attack = attack;
			Decay = decay;
			Sustain = sustain;
			Release = release;
		}

		public ADSR(ADSR adsr) {
			Attack = adsr.Attack;
			Decay = adsr.Decay;
			Sustain = adsr.Sustain;
			Release = adsr.Release;
		}

		/********************************************************
		* Get the wave with envelope.
		* @param	t - time
		* @param	wave - to apply the envelope to.
		* @return wave sound position.
		*/
		public double GetWave(double t, SineWave wave) {
			return wave.GetWave(t) * this.GetEnvelope(t);
		}

		/********************************************************
		* Get the envelope bounce thing.
		* @param t	Time value.
		*/
		public double GetEnvelope(double t) {
			// Attack.
			if(t < Attack)
				return 1.0 - (Attack-t)/Attack;

			// Time is made relative to each phase's start before the next test. With the defaults
			// (0, 0.5, 0.5, 0.1), t = 0.25 gives 1 − 0.5 × 0.5 = 0.75, and t = 0.55 is 0.05 into
			// release, giving 0.5 − 0.5 × 0.5 = 0.25.
			t -= Attack;

			// Decay.
			if(t < Decay)
				// 1 - Linear[ 1 - Linear[t,0.5,Delay],0.5,Sustain]
				return 1.0 - (1.0 - (Decay-t)/Decay) * (1.0 - Sustain);

			t -= Decay;

			// release.
			if( t < Release)
				// 1 - Linear[ 1 - Linear[t,0.1,Release], 0.1, 0 ]
				return Sustain - (1.0 - (Release-t)/Release) * Sustain;

			// ended.
			return 0.0;
		}

		/********************************************************
		* Just the pre sustain period.
		* @return pre sustain period.
		*/
		public double GetPreSustainPeriod() {
			return Attack + Decay;
		}

		/********************************************************
		* Get the total time for this envelope.
		* @return sustain/envelope time.
		*/
		public double GetPeriod() {
			// Sustain is a level, not a time, so it is left out; the envelope reaches 0 at this
			// total.
			return Attack + Decay + Release;
		}
	}
}
