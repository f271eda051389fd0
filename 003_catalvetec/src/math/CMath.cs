/*
 * Angle conversion constants and small integer counting functions for factorials, ordered
 * arrangements and combinations.
 */
namespace ca.talvetec.math
{
  public static class CMath
  {
    public const double PI = 3.141592654;
    public const double InvPI = 1.0 / PI;
    public const double RAD = 180.0 / PI;
    public const double PI180 = PI / 180.0;
    public const double PI360 = PI / ( 180.0 * 2.0 );

    public static int Factorial( int n )
    {
      var result = 1;

      for( int i = 2; i <= n; i++ ) result *= i;

      return result;
    }

    public static int Permutation( int n, int r )
    {
      if( r > n ) return 0;

      var result = 1;

      for( int i = n - r + 1; i <= n; i++ ) result *= i;

      return result;
    }

    public static int Combination( int n, int k )
    {
      if( k > n ) return 0;

      long result = 1;

      // The multiplicative form keeps each division exact: n=5, k=2 gives 1·4/1=4, then 4·5/2=10.
      // The long holds the intermediate product before the cast back to int.
      for( int i = 1; i <= k; i++ ) result = result * ( n - k + i ) / i;

      return (int)result;
    }
  }
}
