/*
 * Keeps an ordered list of control points and evaluates the Bézier curve they define by de
 * Casteljau's method. Each recursive pass of GetBezierCurve blends neighbouring points at t until
 * two remain, so four points become three and then two, and GetCurvePoint blends that last pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ca.talvetec.math.bezier
{
  public class BezierCurve
  {
    private List<Point> mPoint;

    private List<Point> GetBezierCurve( List<Point> point, double t )
    {
      var count = point.Count;

      if( count <= 2 ) return point;

      var list = new List<Point>();

      for( int i = 0; i < count - 1; i++ ) list.Add( point[ i ] + ( point[ i + 1 ] - point[ i ] ) * t );

      return GetBezierCurve( list, t );
    }

    public BezierCurve()
    {
      mPoint = new List<Point>();
    }

    /// <summary>
    /// The new list holds the same Point objects, so changing a point fetched from one curve also
    /// changes the other.
    /// </summary>
    public BezierCurve( BezierCurve bezierCurve )
    {
      mPoint = new List<Point>();
      for( int i = 0; i < bezierCurve.mPoint.Count; i++ ) mPoint.Add( bezierCurve.mPoint[ i ] );
    }

    public void AddPoint( Point point )
    {
      mPoint.Add( point );
    }

    public void InsertPoint( int index, Point point )
    {
      mPoint.Insert( index, point );
    }

    public void RemovePoint( int index )
    {
      mPoint.RemoveAt( index );
    }

    public Point GetPoint( int index )
    {
      if( index < mPoint.Count ) return mPoint[ index ];
      return null;
    }

    /// <summary>
    /// With fewer than two control points the result is a newly constructed default Point.
    /// </summary>
    public Point GetCurvePoint( double t )
    {
      if( mPoint.Count > 1 )
      {
        var points = GetBezierCurve( mPoint, t );
        return points[ 0 ] + ( points[ 1 ] - points[ 0 ] ) * t;
      }
      return new Point();
    }
  }
}
