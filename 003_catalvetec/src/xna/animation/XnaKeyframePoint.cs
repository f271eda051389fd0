using ca.talvetec.animation;
using ca.talvetec.math;

namespace ca.talvetec.xna.animation
{
  public class XnaKeyframePoint : KeyframePoint
  {
    public XnaKeyframe XnaKeyframe;
    public Point OriginatingPoint;

    public XnaKeyframePoint()
    {
      OriginatingPoint = new Point();
    }

    public override void Initialize()
    {
      if( this.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Position )
      {
        if( this.XnaKeyframe.Element != null ) OriginatingPoint.SetPoint( this.XnaKeyframe.Element.Position.x, this.XnaKeyframe.Element.Position.y );
        if( this.XnaKeyframe.Model != null )
        {
          var translation = this.XnaKeyframe.Model.ModelMatrix.GetTranslation();
          OriginatingPoint.SetPoint( translation.x, translation.y, translation.z );
        }
      }
      else if( this.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Rotation )
      {
        if( this.XnaKeyframe.Element != null ) OriginatingPoint.SetPoint( this.XnaKeyframe.Element.Rotation.x, this.XnaKeyframe.Element.Rotation.y, this.XnaKeyframe.Element.Rotation.z / 0.017453292522222223 ); // the element's radians, in the keyframes' degrees
        if( this.XnaKeyframe.Model != null )
        {
          var rotation = this.XnaKeyframe.Model.ModelMatrix.GetRotation();
          OriginatingPoint.SetPoint( rotation.x, rotation.y, rotation.z );
        }
      }
      else if( this.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Size )
      {
        if( this.XnaKeyframe.Element != null ) OriginatingPoint.SetPoint( this.XnaKeyframe.Element.Size.x, this.XnaKeyframe.Element.Size.y );
        if( this.XnaKeyframe.Model != null )
        {
          var scale = this.XnaKeyframe.Model.ModelMatrix.GetScale();
          OriginatingPoint.SetPoint( scale.x, scale.y, scale.z );
        }
      }
    }

    public override Keyframe Interpolate( Keyframe keyframe, double delta )
    {
      var f = new KeyframePoint( Time, Point );

      if( double.IsNaN( Point.x ) ) f.Point.x = OriginatingPoint.x;
      if( double.IsNaN( Point.y ) ) f.Point.y = OriginatingPoint.y;
      if( double.IsNaN( Point.z ) ) f.Point.z = OriginatingPoint.z;
      if( double.IsNaN( Point.w ) ) f.Point.w = OriginatingPoint.w;

      var kf = (KeyframePoint)keyframe;
      var k = new KeyframePoint( kf.Time, kf.Point );

      if( double.IsNaN( kf.Point.x ) ) k.Point.x = OriginatingPoint.x;
      if( double.IsNaN( kf.Point.y ) ) k.Point.y = OriginatingPoint.y;
      if( double.IsNaN( kf.Point.z ) ) k.Point.z = OriginatingPoint.z;
      if( double.IsNaN( kf.Point.w ) ) k.Point.w = OriginatingPoint.w;

      var frame = (KeyframePoint)f.Interpolate( k, delta );

      return new XnaKeyframePoint() { Time = frame.Time, Point = frame.Point, XnaKeyframe = this.XnaKeyframe, OriginatingPoint = OriginatingPoint };
    }
  }
}
