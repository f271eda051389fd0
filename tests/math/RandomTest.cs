/*
 * Checks both generators for repeatable sequences per seed and for range limits. It also checks
 * that separate instances keep separate state.
 */
namespace ca.talvetec.tests.math
{
    using ca.talvetec.math.random;
    using Xunit;

    public class RandomTest
    {
        [Fact]
        public void RandRepeatsItsSequenceForASeedAndStaysInRange()
        {
            Rand a = new Rand();
            a.Seed(42);
            Rand b = new Rand();
            b.Seed(42);
            Rand c = new Rand();
            c.Seed(43);

            Assert.Equal(42u, a.GetSeed());
            bool differs = false;
            for (int i = 0; i < 200; i++)
            {
                uint value = a.Random();
                Assert.Equal(value, b.Random());
                // One difference in 200 draws is enough to show that seed 43 gives a different
                // sequence from seed 42.
                differs |= value != c.Random();
            }
            Assert.True(differs);

            bool sawMin = false, sawMax = false;
            for (int i = 0; i < 500; i++)
            {
                // Both ends of the range are inclusive: over 500 rolls the test expects to see 1
                // and 6 at least once each.
                int die = a.Random(1, 6);
                Assert.InRange(die, 1, 6);
                sawMin |= die == 1;
                sawMax |= die == 6;
                Assert.InRange(a.Probability(-2.0, 3.0), -2.0, 3.0);
            }
            Assert.True(sawMin && sawMax);
        }

        [Fact]
        public void MersenneTwisterGivesTheReferenceSequence()
        {
            MersenneTwister mt = new MersenneTwister();
            mt.Seed(5489);

            Assert.Equal(3499211612u, mt.Random());
            Assert.Equal(581869302u, mt.Random());
            Assert.Equal(5489u, mt.GetSeed());
        }

        [Fact]
        public void MersenneTwistersDoNotShareState()
        {
            MersenneTwister a = new MersenneTwister();
            a.Seed(5489);
            MersenneTwister b = new MersenneTwister();
            b.Seed(1);

            // Draws from a and b are interleaved. If the instances shared state, b's draw would
            // advance a, and a's second value would not match its reference.
            Assert.Equal(3499211612u, a.Random());
            Assert.Equal(1791095845u, b.Random());
            Assert.Equal(581869302u, a.Random());
        }
    }
}
