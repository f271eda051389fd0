/*
 * Stores one number for a keyframe and blends it linearly toward another keyframe's number,
 * returning the result as a new keyframe.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace ca.talvetec.animation
{
    public class KeyframeDouble : Keyframe
    {
        public double Value;

        public KeyframeDouble()
        {
            Value = 0;
        }

        public KeyframeDouble(double time)
            : base(time)
        {
            Value = 0;
        }

        public KeyframeDouble(double time, double value)
            : base(time)
        {
            Value = value;
        }

        /// <summary>
        /// The result comes from the parameterless constructor, so it takes no time from either
        /// input keyframe.
        /// </summary>
        public override Keyframe Interpolate(Keyframe keyframe, double delta)
        {
            KeyframeDouble result = new KeyframeDouble();
            // A keyframe that is not a KeyframeDouble makes this cast throw InvalidCastException.
            KeyframeDouble keyframeDouble = (KeyframeDouble)keyframe;
            // For example, 2 blended toward 6 by 0.5 gives 4; delta 0 gives this value and delta 1
            // gives the other's.
            result.Value = this.Value + (keyframeDouble.Value - this.Value) * delta;

            return result; 
        }

    }
}
