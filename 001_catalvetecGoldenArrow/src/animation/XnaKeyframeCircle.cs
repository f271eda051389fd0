/*
 * Places a keyframe on a circle around the animated model's current position, using an angle in
 * degrees and a radius. Initialize fixes the circle's centre and the starting point. Interpolate
 * blends angle and radius towards a later circle keyframe, so motion follows the arc rather than a
 * straight line.
 */
using System;

using ca.talvetec.xna.animation;
using ca.talvetec.math;
using ca.talvetec.animation;

namespace ca.talvetec.GoldenArrow.animation
{
    public class XnaKeyframeCircle : XnaKeyframePoint
    {
        public double Radius;

        public double Angle;

        public override void Initialize()
        {
            if (base.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Position)
            {
                if (base.XnaKeyframe.Model != null)
                {
                    Point p = base.XnaKeyframe.Model.ModelMatrix.GetTranslation();
                    OriginatingPoint.SetPoint(p.x, p.y, p.z);

                    double factor = 180.0 / Math.PI;
                    // Angle is in degrees and is divided by 180/π to get radians. Sine drives x
                    // and cosine drives y, so Angle 0 puts the point Radius above the centre on y,
                    // and 90 puts it Radius along x. Z keeps the centre's value.
                    base.Point.SetPoint(OriginatingPoint.x + Math.Sin(Angle / factor) * Radius, OriginatingPoint.y + Math.Cos(Angle / factor) * Radius, OriginatingPoint.z);
                }
            }
        }

        public override Keyframe Interpolate(Keyframe keyframe, double delta)
        {

            // The target keyframe must also be a circle keyframe; any other type makes this cast
            // throw.
            XnaKeyframeCircle kf = (XnaKeyframeCircle)keyframe;

            // Angle and radius are blended linearly. For example, with Angle 0, a target of 90 and
            // delta 0.5, the angle is 45, giving about (0.707·r, 0.707·r) from the centre.
            double angle = Angle + (kf.Angle - Angle) * delta;
            double radius = Radius + (kf.Radius - Radius) * delta;

            double factor = 180.0 / Math.PI;

            // The result is a plain point keyframe that shares this keyframe's centre object.
            XnaKeyframePoint newKeyframe = new XnaKeyframePoint();

            newKeyframe.Point = new Point(OriginatingPoint.x + Math.Sin(angle / factor) * radius, OriginatingPoint.y + Math.Cos(angle / factor) * radius, OriginatingPoint.z);
            newKeyframe.XnaKeyframe = XnaKeyframe;
            newKeyframe.OriginatingPoint = OriginatingPoint;

            return newKeyframe;
        }
    }
}
