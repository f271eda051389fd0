using System.Collections.Generic;

namespace ca.talvetec.math.bezier
{
  /// <summary>
  /// A chain of BezierPoints, each joined to the next by a segment; Loop joins the last point back
  /// to the first.
  /// </summary>
  public class BezierPath
  {
    private List<BezierPoint> mPoint;

    public bool Loop;

    public int NumPoints
    {
      get { return mPoint.Count; }
    }

    public BezierPath()
    {
      mPoint = new List<BezierPoint>();
      Loop = false;
    }

    public void AddPoint( BezierPoint point )
    {
      mPoint.Add( point );
    }

    public BezierPoint GetPoint( int index )
    {
      if( index >= 0 && index < mPoint.Count ) return mPoint[ index ];
      return null;
    }
  }
}
