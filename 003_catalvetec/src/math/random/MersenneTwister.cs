/*
 * Generates 32-bit pseudo-random numbers with the Mersenne Twister, keeping a 624-word state in mt
 * and a read index in mti. Random hands out one tempered word per call and regenerates all 624
 * words whenever the index reaches the end. Seed and SeedArray both refill the state and leave mti
 * at 624, so the next Random call regenerates before reading.
 */
using System;

namespace ca.talvetec.math.random
{
    public class MersenneTwister : RandomGenerator
    {
        private static ulong N = 624;
        private static ulong M = 397;
        private static ulong MATRIX_A = 2567483615;
        private static ulong UPPER_MASK = 2147483648;
        private static ulong LOWER_MASK = 2147483647;
        private ulong[] mt;
        private ulong mti=N+1;

        public MersenneTwister()
            : base()
        {
            mt = new ulong[N];
            Seed(0);
        }

        public override void Seed(uint seedValue)
	    {
            mSeed = seedValue;
            mt[0]= seedValue & 0xffffffff;

            mti =1;
            while (mti < N) 
            {
                mt[mti] = (1812433253 * (mt[mti-1] ^ (mt[mti-1] >> 30)) + mti); 
                // Each word is masked back to 32 bits after the multiply, because the ulong
                // arithmetic would otherwise keep the higher bits.
                mt[mti] &= 0xffffffff;
                mti++;
            }
	    }

        public void SeedArray(ulong[] key, ulong keyLength)
	    {

            Seed(19650218);
	        ulong i=1; ulong j=0;
	        // The mixing loop runs max(624, keyLength) times, so every key word and every state
	        // word is used at least once; the key index wraps around.
	        ulong k = (N>keyLength ? N : keyLength);
	        for (; k!=0; k--) 
	        {
		        mt[i] = (mt[i] ^ ((mt[i-1] ^ (mt[i-1] >> 30)) * 1664525)) + key[j] + j;
		        mt[i] &= 0xffffffffU;
		
                i++;
                j++;
                if (i >= N) 
                {
                    mt[0] = mt[N-1];
                    i=1;
                }
		
                if (j >= keyLength) 
                {
                    j=0;
                }
	        }

	        for (k=N-1; k!=0; k--) 
	        {
		        mt[i] = (mt[i] ^ ((mt[i-1] ^ (mt[i-1] >> 30)) * 1566083941)) - i;
		        mt[i] &= 0xffffffffU;
		
                i++;
                if (i >= N) 
		        {
                    mt[0] = mt[N-1];
                    i=1;
                }
	        }

	        mt[0] = 0x80000000;
	    }


        public override uint Random()
        {
            ulong y;
            ulong[] mag01 = new ulong[2];

            mag01[0] = 0x0;
            mag01[1] = MATRIX_A;

            if (mti >= N) 
            { 
                /* generate N words at one time */
               if (mti == N+1)   /* if the generator has not been seeded, */
                    Seed(5489U); /* a default initial seed is used */

                ulong kk=0;
                for (; kk<N-M; kk++) 
                {
                    y = (mt[kk] & UPPER_MASK) | (mt[kk+1]&LOWER_MASK);
                    mt[kk] = mt[kk+M] ^ (y >> 1) ^ mag01[y & 0x1];
                }
                // For the last M words, (M-N) wraps around as a ulong, and the wrapped addition
                // makes kk+(M-N) index kk+M-N near the start of the array.
                for (; kk<N-1; kk++) 
                {
                    y = (mt[kk] & UPPER_MASK)|(mt[kk+1]&LOWER_MASK);
                    mt[kk] = mt[kk+(M-N)] ^ (y >> 1) ^ mag01[y & 0x1];
                }

                y = (mt[N-1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
                mt[N-1] = mt[M-1] ^ (y >> 1) ^ mag01[y & 0x1];
                mti = 0;
            }

            // The shifts and masks scramble the word before it is returned; they do not change the
            // stored state.
            y = mt[mti++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;

            return (uint)y;
        }
    }
}
