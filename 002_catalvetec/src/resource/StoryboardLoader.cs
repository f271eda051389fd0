/*
 * Builds an XnaStoryboard from an XML node: name and loop come from attributes, and each
 * "keyframes" child becomes one KeyframeAnimation added to the storyboard. A keyframes group names
 * a target model in the resource DataObject, the property it animates and optional easing, and its
 * children become double or point keyframes that all refer to one shared XnaKeyframe. Child nodes
 * of neither kind go to the OnUnknown callback with that shared keyframe, and a returned Keyframe
 * is added in their place.
 */
using ca.talvetec.xml;
using ca.talvetec.data;
using ca.talvetec.xna;
using ca.talvetec.mvc.model;
using ca.talvetec.animation;
using ca.talvetec.animation.easing;
using ca.talvetec.xna.animation;

namespace ca.talvetec.resource
{
    static public class StoryboardLoader
    {
        static public Storyboard Load(XmlNode node, DataObject resource, ResourceLoaderWorker.OnUnknownDelegate OnUnknown)
        {
            XnaStoryboard storyboard = new XnaStoryboard();
            storyboard.Name = node.GetAttributeValue("name");
            storyboard.Loop = node.GetAttributeValueBool("loop");

            // read xml
            int length = node.NumChildren;
            for (int i = 0; i < length; i++)
            {
                XmlNode child = node.GetChild(i);
                XmlItem attrib = null;
                // Only "keyframes" children are read; any other child of the storyboard node is
                // ignored.
                switch (child.Name)
                {
                    case "keyframes":
                        // create animation
                        KeyframeAnimation animation = new KeyframeAnimation();

                        // create compatible keyframe for read properties
                        XnaKeyframe keyframe = new XnaKeyframe();
                        // The target is looked up by name; a resource of a type other than
                        // XnaModel makes the cast throw.
                        keyframe.Model = (XnaModel)resource.GetValue(child.GetAttributeValue("target"));
                        string property = child.GetAttributeValue("property");
                        // A property other than these four leaves keyframe.Property at its default
                        // value.
                        if (property == "position")
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Position;
                        }
                        else if (property == "rotation")
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Rotation;
                        }
                        else if (property == "size")
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Size;
                        }
                        else if (property == "alpha")
                        {
                            keyframe.Property = XnaKeyframe.TargetProperty.Alpha;
                        }

                        // read easing settings
                        EasingFunction easing = null;

                        string method = child.GetAttributeValue("easing");
                        // Only quadratic and cubic are recognized; any other or missing value
                        // leaves easing null.
                        switch (method)
                        {
                            case "quadratic":
                                easing = new QuadraticEase();
                                break;
                            case "cubic":
                                easing = new CubicEase();
                                break;
                        }

                        // The easing mode is read only when an easing exists, and an unrecognized
                        // mode keeps the easing's default mode.
                        if (easing != null)
                        {
                            string mode = child.GetAttributeValue("easingMode");
                            switch (mode)
                            {
                                case "in":
                                    easing.Mode = EasingFunction.EasingMode.EaseIn;
                                    break;
                                case "out":
                                    easing.Mode = EasingFunction.EasingMode.EaseOut;
                                    break;
                                case "inout":
                                    easing.Mode = EasingFunction.EasingMode.EaseInOut;
                                    break;

                            }
                        }
                        animation.Easing = easing;

                        // read keyframes
                        int frameCount = child.NumChildren;
                        for (int j = 0; j < frameCount; j++)
                        {
                            XmlNode frames = child.GetChild(j);
                            // A keyframeDouble child gives one time and one value.
                            if (frames.Name == "keyframeDouble")
                            {
                                XnaKeyframeDouble dframe = new XnaKeyframeDouble();
                                dframe.XnaKeyframe = keyframe;
                                dframe.Time = frames.GetAttributeValueDouble("time");
                                attrib = frames.GetAttribute("value");
                                if (attrib != null)
                                {
                                    dframe.Value = attrib.ValueDouble;
                                }
                                else
                                {
                                    // An absent value is recorded as double.NaN rather than a
                                    // number.
                                    dframe.Value = double.NaN;
                                }

                                animation.Add(dframe);
                            }
                            else if (frames.Name == "keyframePoint")
                            {
                                XnaKeyframePoint kframe = new XnaKeyframePoint();
                                kframe.XnaKeyframe = keyframe;
                                kframe.Time = frames.GetAttributeValueDouble("time");

                                // Each axis is read on its own, so a frame with only x="5" holds
                                // (5, NaN, NaN).
                                attrib = frames.GetAttribute("x");
                                if (attrib != null)
                                {
                                    kframe.Point.x = attrib.ValueDouble;
                                }
                                else
                                {
                                    kframe.Point.x = double.NaN;
                                }
                                attrib = frames.GetAttribute("y");
                                if (attrib != null)
                                {
                                    kframe.Point.y = attrib.ValueDouble;
                                }
                                else
                                {
                                    kframe.Point.y = double.NaN;
                                }
                                attrib = frames.GetAttribute("z");
                                if (attrib != null)
                                {
                                    kframe.Point.z = attrib.ValueDouble;
                                }
                                else
                                {
                                    kframe.Point.z = double.NaN;
                                }

                                animation.Add(kframe);
                            }
                            else if (OnUnknown != null)
                            {
                                // unknown node, send off
                                object replacement = OnUnknown(frames, keyframe);
                                // The callback's result is added only when it is a Keyframe, with
                                // the shared keyframe passed to it as context.
                                if (replacement is Keyframe)
                                {
                                    animation.Add((Keyframe)replacement);
                                }
                            }
                        }
                        // The animation is added even when it holds no frames.
                        storyboard.Animation.Add(animation);
                        break;
                }
            }

            return storyboard;
        }
    }
}
