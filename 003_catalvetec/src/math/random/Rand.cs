/*
 * Xorshift-style generator with four 32-bit words of state. Seed spreads one value over the four
 * words by a multiply-xor recurrence, and each Random call shifts the words down and returns a
 * newly computed last word; the default constructor seeds 0.
 */
using System;

namespace ca.talvetec.math.random {
	public class Rand : RandomGenerator {
		private uint[] mSeed128 = new uint[4];

		public Rand() :
			base() {
			Seed(0);
		}

		/********************************************************
		* @param seedValue
		*/
		public override void Seed(uint seedValue) {
			mSeed = seedValue;

			mSeed128[0] = seedValue;
			for(int i = 1; i < 4; i++) {
				mSeed128[i] = 1812433253u * (mSeed128[i - 1] ^ (mSeed128[i - 1] >> 30)) + 5u;
				mSeed128[i] &= 0xFFFFFFFF;
			}
		}

		/********************************************************
		* @return  random number.
		*/
		public override uint Random() {
			uint t = mSeed128[0] ^ (mSeed128[0] << 11);

			mSeed128[0] = mSeed128[1];
			mSeed128[1] = mSeed128[2];
			mSeed128[2] = mSeed128[3];

			mSeed128[3] = (mSeed128[3] ^ (mSeed128[3] >> 19)) ^ (t ^ (t >> 8));
			return mSeed128[3];
		}
	}
}
