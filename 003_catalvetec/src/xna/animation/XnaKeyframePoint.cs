/*
 * A point keyframe in which a NaN component means "use the target's current value". Initialize
 * reads that value from the linked element or model into OriginatingPoint, according to the target
 * property. Interpolate puts it in place of NaN components in both keyframes before the linear
 * blend, so Initialize has to run first. The blended frame keeps the same XnaKeyframe and
 * OriginatingPoint.
 */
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

    /// <summary>
    /// Requires XnaKeyframe to be set. When both an element and a model are linked, the model's
    /// values are written last. Alpha and None leave OriginatingPoint as constructed.
    /// </summary>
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

    /// <summary>
    /// For example, this point (NaN, 10) and the other (8, NaN) with origin (4, 0) become (4, 10)
    /// and (8, 0), and delta 0.5 then gives (6, 5). The filled-in values are written into the two
    /// newly built KeyframePoint objects.
    /// </summary>
    public override Keyframe Interpolate( Keyframe keyframe, double delta )
    {
      var keyframeA = new KeyframePoint( Time, Point );

      if( double.IsNaN( Point.x ) ) keyframeA.Point.x = OriginatingPoint.x;
      if( double.IsNaN( Point.y ) ) keyframeA.Point.y = OriginatingPoint.y;
      if( double.IsNaN( Point.z ) ) keyframeA.Point.z = OriginatingPoint.z;
      if( double.IsNaN( Point.w ) ) keyframeA.Point.w = OriginatingPoint.w;

      var tempKeyframeB = (KeyframePoint)keyframe;
      var keyframeB = new KeyframePoint( tempKeyframeB.Time, tempKeyframeB.Point );

      if( double.IsNaN( tempKeyframeB.Point.x ) ) keyframeB.Point.x = OriginatingPoint.x;
      if( double.IsNaN( tempKeyframeB.Point.y ) ) keyframeB.Point.y = OriginatingPoint.y;
      if( double.IsNaN( tempKeyframeB.Point.z ) ) keyframeB.Point.z = OriginatingPoint.z;
      if( double.IsNaN( tempKeyframeB.Point.w ) ) keyframeB.Point.w = OriginatingPoint.w;

      var frame = (KeyframePoint)keyframeA.Interpolate( keyframeB, delta );

      // The result refers to this keyframe's own XnaKeyframe and OriginatingPoint objects, not to
      // copies of them.
      return new XnaKeyframePoint() { Time = frame.Time, Point = frame.Point, XnaKeyframe = this.XnaKeyframe, OriginatingPoint = OriginatingPoint };
    }
  }
}
