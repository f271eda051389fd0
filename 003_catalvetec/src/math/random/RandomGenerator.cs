/*
 * Base for generators that supply raw 32-bit values and a seed, deriving bounded integers and
 * unit-range doubles from them.
 */
using System;

namespace ca.talvetec.math.random
{
    public abstract class RandomGenerator
    {
        protected uint mSeed;
        public abstract void Seed(uint seedValue);
        public abstract uint Random();

        public RandomGenerator()
        {
            mSeed = 0;
        }

        public uint GetSeed()
        {
            return mSeed;
        }

        public virtual int Random(int max)
        {
            return Random(0, max);
        }

        /// <summary>
        /// The range is inclusive: Random(3, 5) takes the raw value modulo 3 and adds 3, giving 3,
        /// 4 or 5.
        /// </summary>
        public virtual int Random(int min, int max)
        {
            if ((max - min) + 1 == 0) return min;

            return (int)(min + (long)Random() % ((max - min) + 1));
        }

        /// <summary>
        /// Dividing by uint.MaxValue gives a result from 0 to 1, with both ends reachable.
        /// </summary>
        public virtual double Probability()
        {
            return (double)Random() / 4294967295.0;
        }

        public virtual double Probability(double min, double max)
        {
            return min + (Probability() * (max - min));
        }
    }
}
