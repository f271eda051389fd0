/*
 * Builds blur kernels as matrices: one from Gaussian weights, and one whose weights fall off
 * linearly from a centre value. Each size is forced odd so the kernel has a centre cell, and the
 * single-size overloads pass their argument as both the width and the height.
 */
using System;
using ca.talvetec.math;

namespace ca.talvetec.resource.filters
{
  public class FilterBlur : Filter
  {
    public FilterBlur()
    {
    }

    public Matrix CreateGaussianMatrix( int radius, double deviation )
    {
      return CreateGaussianMatrix( radius, radius, deviation );
    }

    public Matrix CreateGaussianMatrix( int hBlur, int vBlur, double deviation )
    {
      // A size of 4 becomes 5, which gives a radius of 2 on each side.
      if( hBlur % 2 == 0 ) hBlur++;
      if( vBlur % 2 == 0 ) vBlur++;

      var vRadius = ( vBlur - 1 ) / 2;
      var hRadius = ( hBlur - 1 ) / 2;

      var mat = new Matrix( vBlur, hBlur );

      for( int y = -vRadius; y <= vRadius; y++ )
        for( int x = -hRadius; x <= hRadius; x++ )
          mat.SetValue( y + vRadius, x + hRadius, Gaussian.GetValue( Math.Abs( x ), Math.Abs( y ), deviation ) );

      return mat;
    }

    public Matrix CreateMatrix( int radius, double strength, double intensity )
    {
      return CreateMatrix( radius, radius, strength, intensity );
    }

    public Matrix CreateMatrix( int hBlur, int vBlur, double strength, double intensity )
    {
      if( hBlur % 2 == 0 ) hBlur++;
      if( vBlur % 2 == 0 ) vBlur++;

      var mat = new Matrix( vBlur, hBlur );
      var vRadius = ( vBlur - 1 ) / 2;
      var hRadius = ( hBlur - 1 ) / 2;

      for( int y = 0; y < vBlur; y++ )
      {
        var vDistance = y - vRadius;

        if( vDistance < 0 ) vDistance *= -1;

        for( int x = 0; x < hBlur; x++ )
        {
          var hDistance = x - hRadius;

          if( hDistance < 0 ) hDistance *= -1;

          double value;

          // Weights fall linearly with the sum of the two axis distances and reach 0 at the
          // corners. A 3×3 kernel has radii 1 + 1 = 2, so edge neighbours get 0.5×strength and
          // corners get 0. A 1×1 kernel has only the centre, so the division by a zero radius sum
          // is never reached.
          if( vDistance == 0 && hDistance == 0 ) value = intensity;
          else
          {
            value = ( 1.0 - (double)( vDistance + hDistance ) / (double)( vRadius + hRadius ) ) * strength;
          }

          mat.SetValue( y, x, value );
        }
      }

      return mat;
    }
  }
}
