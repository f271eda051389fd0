/*
 * Keyframe carrying a four-component Point, which it blends linearly with another keyframe to make
 * a new one.
 */
using ca.talvetec.math;

namespace ca.talvetec.animation
{
  public class KeyframePoint : Keyframe
  {
    public Point Point;

    public KeyframePoint()
    {
      Point = new Point();
    }

    public KeyframePoint( double time )
      : base( time )
    {
      Point = new Point();
    }

    public KeyframePoint( double time, Point point )
      : base( time )
    {
      Point = new Point( point );
    }

    /// <summary>
    /// The other keyframe must be a KeyframePoint or the cast throws. Each component is a + (b −
    /// a)·delta, so x going from 2 to 6 at delta 0.25 gives 3.
    /// </summary>
    public override Keyframe Interpolate( Keyframe keyframe, double delta )
    {
      var frame = new KeyframePoint();
      var kf = (KeyframePoint)keyframe;

      frame.Point.x = Point.x + ( kf.Point.x - Point.x ) * delta;
      frame.Point.y = Point.y + ( kf.Point.y - Point.y ) * delta;
      frame.Point.z = Point.z + ( kf.Point.z - Point.z ) * delta;
      frame.Point.w = Point.w + ( kf.Point.w - Point.w ) * delta;

      return frame;
    }
  }
}
