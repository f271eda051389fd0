namespace ca.talvetec.math.bezier
{
  /// <summary>
  /// A point of a BezierPath with its two control points: C1 shapes the segment that comes into
  /// the point and C2 the segment that leaves it. A control point is used only when its Type flag
  /// is true; otherwise that side of the segment is straight.
  /// </summary>
  public class BezierPoint
  {
    public Point Point;
    public Point C1;
    public bool C1Type;
    public Point C2;
    public bool C2Type;

    public BezierPoint( Point point, Point c1, bool c1Type, Point c2, bool c2Type )
    {
      Point = point;
      C1 = c1;
      C1Type = c1Type;
      C2 = c2;
      C2Type = c2Type;
    }
  }
}
