/*
 * Checks factorial, permutation and combination, including inputs whose factorials pass 13!.
 */
namespace ca.talvetec.tests.math
{
    using ca.talvetec.math;
    using Xunit;

    public class CMathTest
    {
        [Fact]
        public void CountsPastThirteenFactorial()
        {
            Assert.Equal(120, CMath.Factorial(5));
            // P(13,2) = 13 × 12 = 156 and C(13,2) = 156 / 2 = 78. C(20,10) is 184756, and choosing
            // 4 from 3 gives 0.
            Assert.Equal(156, CMath.Permutation(13, 2));
            Assert.Equal(78, CMath.Combination(13, 2));
            Assert.Equal(184756, CMath.Combination(20, 10));
            Assert.Equal(0, CMath.Combination(3, 4));
        }
    }
}
