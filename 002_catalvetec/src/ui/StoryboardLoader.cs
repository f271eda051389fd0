/*
 * Builds an XnaStoryboard from a storyboard node, binding each "keyframes" child to a named
 * element under the given panel. For each target that is found, it creates one KeyframeAnimation
 * with the target property, an optional easing function and mode, and the child keyframeDouble or
 * keyframePoint entries with their times and values. That animation is then added to the
 * storyboard. A keyframes child whose target is not found is skipped together with its keyframes.
 */
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;
using ca.talvetec.renderer.shape;
using ca.talvetec.ui;
using ca.talvetec.xna.ui;
using ca.talvetec.animation;
using ca.talvetec.animation.easing;
using ca.talvetec.xna.animation;

namespace ca.talvetec.ui
{
    public static class StoryboardLoader
    {
        public static Storyboard Load(XmlNode node, Panel element)
        {
            XnaStoryboard storyboard = new XnaStoryboard();

            storyboard.Name = node.GetAttributeValue("name");
            storyboard.Loop = node.GetAttributeValueBool("loop");

            for ( int i = 0 ; i < node.NumChildren ; i++ )
            {
                XmlNode child = node.GetChild(i);

                XmlItem item = null;
                if ( child.Name == "keyframes" )
                {
                    KeyframeAnimation animation = new KeyframeAnimation();
                    // A single XnaKeyframe holds the target element and property and is shared by
                    // every keyframe of this animation.
                    XnaKeyframe keyframe = new XnaKeyframe();

                    keyframe.Element = element.FindChild(child.GetAttributeValue("target"));
                    if ( keyframe.Element != null )
                    {
                        string property = child.GetAttributeValue("property");
                        // A missing or unrecognised property leaves the XnaKeyframe's default
                        // property in place.
                        if ( property == "position" )
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Position;
                        }
                        else if ( property == "rotation" )
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Rotation;
                        }
                        else if ( property == "size" )
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Size;
                        }
                        else if ( property == "alpha" )
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Alpha;
                        }

                        // Only quadratic and cubic easing are recognised; any other value leaves
                        // Easing null.
                        EasingFunction easingFn = null;
                        string easing = child.GetAttributeValue("easing");
                        if ( easing == "quadratic" )
                        {
                            easingFn = new QuadraticEase();
                        }
                        else if ( easing == "cubic" )
                        {
                            easingFn = new CubicEase();
                        }

                        // The mode is only set when an easing exists, and an unrecognised mode
                        // keeps the function's default mode.
                        if ( easingFn != null )
                        {
                            string easingMode = child.GetAttributeValue("easingMode");
                            if ( easingMode == "in" )
                            {
                                easingFn.Mode = EasingFunction.EasingMode.EaseIn;
                            }
                            else if ( easingMode == "out" )
                            {
                                easingFn.Mode = EasingFunction.EasingMode.EaseOut;
                            }
                            else if ( easingMode == "inout" )
                            {
                                easingFn.Mode = EasingFunction.EasingMode.EaseInOut;
                            }
                        }

                        animation.Easing = easingFn;

                        for ( int c = 0 ; c < child.NumChildren ; c++ )
                        {
                            XmlNode keyframe_node = child.GetChild(c);

                            // Child nodes other than keyframeDouble and keyframePoint are ignored;
                            // keyframes are added in the order they appear in the node.
                            if ( keyframe_node.Name == "keyframeDouble" )
                            {
                                XnaKeyframeDouble kf = new XnaKeyframeDouble();
                                kf.XnaKeyframe = keyframe;

                                kf.Time = keyframe_node.GetAttributeValueDouble("time");

                                item = keyframe_node.GetAttribute("value");
                                if ( item != null )
                                {
                                    kf.Value = item.ValueDouble;
                                }
                                else
                                {
                                    // A missing value becomes NaN, which differs from any explicit
                                    // number, including 0.
                                    kf.Value = double.NaN;
                                }

                                animation.Add(kf);
                            }
                            else if ( keyframe_node.Name == "keyframePoint" )
                            {
                                XnaKeyframePoint kf = new XnaKeyframePoint();
                                kf.XnaKeyframe = keyframe;

                                kf.Time = keyframe_node.GetAttributeValueDouble("time");

                                // Each axis is read separately, so a point may set only some axes,
                                // e.g. x="10" alone gives (10, NaN, NaN).
                                item = keyframe_node.GetAttribute("x");
                                if ( item != null )
                                {
                                    kf.Point.x = item.ValueDouble;
                                }
                                else
                                {
                                    kf.Point.x = double.NaN;
                                }

                                item = keyframe_node.GetAttribute("y");
                                if ( item != null )
                                {
                                    kf.Point.y = item.ValueDouble;
                                }
                                else
                                {
                                    kf.Point.y = double.NaN;
                                }

                                item = keyframe_node.GetAttribute("z");
                                if ( item != null )
                                {
                                    kf.Point.z = item.ValueDouble;
                                }
                                else
                                {
                                    kf.Point.z = double.NaN;
                                }

                                animation.Add(kf);
                            }
                        }

                        // The animation is added only when its target was found, and only after
                        // all its keyframes are in.
                        storyboard.Animation.Add(animation);
                    }
                }
            }

            // The storyboard is returned even when no keyframes child matched, so callers get an
            // empty storyboard rather than null.
            return storyboard;
        }
    }
}
