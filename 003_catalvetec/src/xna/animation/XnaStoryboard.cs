/*
 * A storyboard that applies each update's interpolated keyframes to game objects. It subscribes to
 * its own OnUpdate and, for each keyframe, writes the value to the target's element, its model or
 * both, depending on the target property. Scalar keyframes drive alpha, and point keyframes drive
 * position, rotation and size. NaN components are replaced from the keyframe's originating values
 * before anything is written.
 */
using System.Collections.Generic;
using ca.talvetec.animation;
using ca.talvetec.math;
using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna.animation
{
    public class XnaStoryboard : Storyboard
    {
        /// <summary>
        /// Keyframes of any other type, and properties with no branch here, are skipped.
        /// </summary>
        void OnStoryUpdate(object sender, List<Keyframe> keyframe)
        {
            for (int i = 0; i < keyframe.Count; i++)
            {
                if(keyframe[i] is XnaKeyframeDouble)
                {
                    // A copy, so the fallback below is not written into the storyboard's own keyframe
                    XnaKeyframeDouble source = (XnaKeyframeDouble)keyframe[i];
                    XnaKeyframeDouble xnaKeyframe = new XnaKeyframeDouble() { Value = source.Value, XnaKeyframe = source.XnaKeyframe, OriginatingValue = source.OriginatingValue };
                    // Fall back to the originating value if NaN
                    if(double.IsNaN(xnaKeyframe.Value))
                    {
                        // The target therefore never receives NaN.
                        xnaKeyframe.Value = xnaKeyframe.OriginatingValue;
                    }
                    // Alpha goes only to an element's Opacity or to a model whose effect is a
                    // BasicEffect or DualTextureEffect. A model with any other effect is left
                    // unchanged.
                    if (xnaKeyframe.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Alpha)
                    {
                        // For alpha, an element takes precedence: the model is only touched when
                        // no element is set. The point properties below instead update both.
                        if (xnaKeyframe.XnaKeyframe.Element != null)
                        {
                            // Set alpha
                            xnaKeyframe.XnaKeyframe.Element.Opacity = xnaKeyframe.Value;
                        }
                        else if (xnaKeyframe.XnaKeyframe.Model != null)
                        {
                            // Set alpha
                            if (xnaKeyframe.XnaKeyframe.Model.ShaderEffect is BasicEffect)
                            {
                                ((BasicEffect)xnaKeyframe.XnaKeyframe.Model.ShaderEffect).Alpha = (float)xnaKeyframe.Value;
                            }
                            else if (xnaKeyframe.XnaKeyframe.Model.ShaderEffect is DualTextureEffect)
                            {
                                ((DualTextureEffect)xnaKeyframe.XnaKeyframe.Model.ShaderEffect).Alpha = (float)xnaKeyframe.Value;
                            }
                        }
                    }
                }
                else if(keyframe[i] is XnaKeyframePoint)
                {
                    // A copy, so the fallback below is not written into the storyboard's own keyframe
                    XnaKeyframePoint source = (XnaKeyframePoint)keyframe[i];
                    XnaKeyframePoint xnaKeyframe = new XnaKeyframePoint() { Point = new Point(source.Point), XnaKeyframe = source.XnaKeyframe, OriginatingPoint = source.OriginatingPoint };
                    // Fall back to the originating point if NaN
                    if(double.IsNaN(xnaKeyframe.Point.x))
                    {
                        // Each component is checked separately, so a point can mix interpolated
                        // and originating components.
                        xnaKeyframe.Point.x = xnaKeyframe.OriginatingPoint.x;
                    }
                    if(double.IsNaN(xnaKeyframe.Point.y))
                    {
                        xnaKeyframe.Point.y = xnaKeyframe.OriginatingPoint.y;
                    }
                    if(double.IsNaN(xnaKeyframe.Point.z))
                    {
                        xnaKeyframe.Point.z = xnaKeyframe.OriginatingPoint.z;
                    }
                    if(double.IsNaN(xnaKeyframe.Point.w))
                    {
                        xnaKeyframe.Point.w = xnaKeyframe.OriginatingPoint.w;
                    }

                    if (xnaKeyframe.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Position)
                    {
                        // Only x and y reach the element, while the model below is translated by
                        // the whole point.
                        if (xnaKeyframe.XnaKeyframe.Element != null)
                        {
                            // Set position for element
                            xnaKeyframe.XnaKeyframe.Element.Position.x = xnaKeyframe.Point.x;
                            xnaKeyframe.XnaKeyframe.Element.Position.y = xnaKeyframe.Point.y;
                        }

                        if(xnaKeyframe.XnaKeyframe.Model != null)
                        {
                            // Set position for model
                            xnaKeyframe.XnaKeyframe.Model.ModelMatrix.Translate(xnaKeyframe.Point);
                        }
                    }
                    else if (xnaKeyframe.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Rotation)
                    {
                        // Element rotation uses only z, converted from degrees by π/180, so a
                        // keyframe z of 90 becomes about 1.5708.
                        if (xnaKeyframe.XnaKeyframe.Element != null)
                        {
                            // Set rotation for element (degrees to radians)
                            xnaKeyframe.XnaKeyframe.Element.Rotation.z = xnaKeyframe.Point.z * 0.017453292522222223;
                        }

                        // The model receives the point without the degree conversion.
                        if (xnaKeyframe.XnaKeyframe.Model != null)
                        {
                            // Set rotation for model
                            xnaKeyframe.XnaKeyframe.Model.ModelMatrix.Rotate(xnaKeyframe.Point);
                        }
                    }
                    else if (xnaKeyframe.XnaKeyframe.Property == XnaKeyframe.TargetProperty.Size)
                    {
                        // Only x and y set the element's size, while the model is scaled by the
                        // whole point.
                        if (xnaKeyframe.XnaKeyframe.Element != null)
                        {
                            // Set size for element
                            xnaKeyframe.XnaKeyframe.Element.Size.x = xnaKeyframe.Point.x;
                            xnaKeyframe.XnaKeyframe.Element.Size.y = xnaKeyframe.Point.y;
                        }

                        if (xnaKeyframe.XnaKeyframe.Model != null)
                        {
                            // Set scale for model
                            xnaKeyframe.XnaKeyframe.Model.ModelMatrix.Scale(xnaKeyframe.Point);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Storyboards be used to animate games (Xna)
        /// </summary>
        public XnaStoryboard()
        {
            // Registering in the constructor means every XnaStoryboard applies its keyframes on
            // each update without callers subscribing.
            this.OnUpdate += new OnUpdateDelegate(this.OnStoryUpdate);
        }
    }
}
