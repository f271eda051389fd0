/*
 * Interpolates a double keyframe for an XNA target, where a NaN value stands for the target's
 * alpha as captured by Initialize. Initialize must run before Interpolate for that substitution to
 * use a real value.
 */
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.animation;

namespace ca.talvetec.xna.animation
{
    public class XnaKeyframeDouble : KeyframeDouble
    {
        public XnaKeyframe XnaKeyframe;

        public double OriginatingValue;

        /// <summary>
        /// Only the Alpha property captures a value. It comes from the element's opacity first, and
        /// otherwise from a BasicEffect or DualTextureEffect alpha; in any other case
        /// OriginatingValue keeps what it held.
        /// </summary>
        public override void Initialize()
        {
            if (XnaKeyframe.Property == XnaKeyframe.TargetProperty.Alpha)
            {
                if (XnaKeyframe.Element != null)
                {
                    OriginatingValue = XnaKeyframe.Element.Opacity;
                }
                else
                if (XnaKeyframe.Model != null)
                {
                    if (XnaKeyframe.Model.ShaderEffect is BasicEffect)
                    {
                        OriginatingValue = ((BasicEffect)XnaKeyframe.Model.ShaderEffect).Alpha;
                    }
                    else
                    if (XnaKeyframe.Model.ShaderEffect is DualTextureEffect)
                    {
                        OriginatingValue = ((DualTextureEffect)XnaKeyframe.Model.ShaderEffect).Alpha;
                    }
                }
            }
        }

        public override Keyframe Interpolate(Keyframe keyframe, double delta)
        {
            // Working copies keep the NaN substitution from altering the stored keyframes.
            KeyframeDouble keyframeA = new KeyframeDouble(Time, Value);
            if (double.IsNaN(Value)) keyframeA.Value = OriginatingValue;

            KeyframeDouble tempKeyframeB = (KeyframeDouble)keyframe;
            KeyframeDouble keyframeB = new KeyframeDouble(tempKeyframeB.Time, tempKeyframeB.Value);
            if (double.IsNaN(tempKeyframeB.Value)) keyframeB.Value = OriginatingValue;

            KeyframeDouble keyframeC = (KeyframeDouble)keyframeA.Interpolate(keyframeB, delta);

            // The result carries the target and the captured value along, so it can itself be
            // interpolated again.
            return new XnaKeyframeDouble() {
                Time = keyframeC.Time,
                Value = keyframeC.Value,
                XnaKeyframe = XnaKeyframe,
                OriginatingValue = OriginatingValue
            };
        }
    }
}
