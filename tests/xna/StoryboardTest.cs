/*
 * Plays `XnaStoryboard`s built from two-key `KeyframeAnimation` tracks on a UI `Image` and an
 * `XnaModel`, then checks the final property values. Time moves only through `Timer.SigTimer`,
 * which the test calls in a polling loop until the storyboard stops playing. A NaN key value
 * stands for a missing value: the target keeps whatever that property holds when the track is
 * played.
 */
namespace ca.talvetec.tests.xna
{
    using System;
    using System.Diagnostics;

    using ca.talvetec.animation;
    using ca.talvetec.common;
    using ca.talvetec.math;
    using ca.talvetec.xna;
    using ca.talvetec.xna.animation;
    using ca.talvetec.xna.ui;
    using Xunit;

    public class StoryboardTest
    {
        /// <summary>
        /// Both keys write to the same target, 0.1 apart.
        /// </summary>
        private static KeyframeAnimation PointTrack(XnaKeyframe target, Point from, Point to)
        {
            KeyframeAnimation track = new KeyframeAnimation();
            track.Add(new XnaKeyframePoint() { Time = 0.0, Point = from, XnaKeyframe = target });
            track.Add(new XnaKeyframePoint() { Time = 0.1, Point = to, XnaKeyframe = target });
            return track;
        }

        private static void PlayToEnd(Storyboard storyboard)
        {
            // Sleeps 5 ms between timer signals. The 5-second wall-clock cap makes a storyboard
            // that never stops fail the assert instead of hanging the run.
            storyboard.Play();
            Stopwatch clock = Stopwatch.StartNew();
            while (storyboard.IsPlaying && clock.Elapsed.TotalSeconds < 5)
            {
                Timer.SigTimer();
                System.Threading.Thread.Sleep(5);
            }

            Assert.False(storyboard.IsPlaying);
        }

        [Fact]
        public void AStoryboardAnimatesAnElementAndAModel()
        {
            Image element = new Image();
            XnaModel model = new XnaModel();

            XnaKeyframe position = new XnaKeyframe() { Element = element, Property = XnaKeyframe.TargetProperty.Position };
            XnaKeyframe size = new XnaKeyframe() { Element = element, Property = XnaKeyframe.TargetProperty.Size };
            XnaKeyframe rotation = new XnaKeyframe() { Element = element, Property = XnaKeyframe.TargetProperty.Rotation };
            XnaKeyframe alpha = new XnaKeyframe() { Element = element, Property = XnaKeyframe.TargetProperty.Alpha };
            XnaKeyframe place = new XnaKeyframe() { Model = model, Property = XnaKeyframe.TargetProperty.Position };
            XnaKeyframe turn = new XnaKeyframe() { Model = model, Property = XnaKeyframe.TargetProperty.Rotation };
            XnaKeyframe scale = new XnaKeyframe() { Model = model, Property = XnaKeyframe.TargetProperty.Size };

            XnaStoryboard storyboard = new XnaStoryboard();
            storyboard.Animation.Add(PointTrack(position, new Point(0, 0), new Point(100, 50)));
            storyboard.Animation.Add(PointTrack(size, new Point(10, 10), new Point(40, 20)));
            // The key is 90, while the element ends at π/2, so the element stores radians.
            storyboard.Animation.Add(PointTrack(rotation, new Point(0, 0, 0), new Point(0, 0, 90)));
            KeyframeAnimation fade = new KeyframeAnimation();
            // NaN at the start keeps the element's current opacity as the first value.
            fade.Add(new XnaKeyframeDouble() { Time = 0.0, Value = double.NaN, XnaKeyframe = alpha });
            fade.Add(new XnaKeyframeDouble() { Time = 0.1, Value = 0.25, XnaKeyframe = alpha });
            storyboard.Animation.Add(fade);
            storyboard.Animation.Add(PointTrack(place, new Point(0, 0, 0), new Point(1, 2, 3)));
            storyboard.Animation.Add(PointTrack(turn, new Point(0, 0, 0), new Point(0, 90, 0)));
            storyboard.Animation.Add(PointTrack(scale, new Point(1, 1, 1), new Point(2, 2, 2)));

            PlayToEnd(storyboard);
            Assert.Equal(100, element.Position.x, 6);
            Assert.Equal(50, element.Position.y, 6);
            Assert.Equal(40, element.Size.x, 6);
            Assert.Equal(20, element.Size.y, 6);
            Assert.Equal(Math.PI / 2, element.Rotation.z, 6);
            Assert.Equal(0.25, element.Opacity, 6);

            Microsoft.Xna.Framework.Matrix world = model.ModelMatrix.XMatrix;
            Assert.Equal(new Microsoft.Xna.Framework.Vector3(1, 2, 3), world.Translation);
            // A scale of 2 makes the right axis 2 long, and the 90° turn about y moves it from x
            // onto z.
            Assert.Equal(2.0f, world.Right.Length(), 4);
            Assert.Equal(0.0f, world.Right.X, 4);            // x turned onto the z axis
            Assert.Equal(2.0f, Math.Abs(world.Right.Z), 4);
            // The matrix reports the turn back as 90, not as radians.
            Assert.Equal(90.0, model.ModelMatrix.GetRotation().y, 6);
        }

        [Fact]
        public void AMissingValueKeepsTheCurrentOneOnEveryPlay()
        {
            Image element = new Image();
            element.Position.SetPoint(0, 20);
            XnaKeyframe position = new XnaKeyframe() { Element = element, Property = XnaKeyframe.TargetProperty.Position };
            XnaStoryboard storyboard = new XnaStoryboard();
            // Traced: the first play runs from (0, 20) to x = 110 and leaves y at 20. After the
            // move to (50, 60), the second play again keeps y, now 60. This shows the current
            // value is read on each play rather than once.
            storyboard.Animation.Add(PointTrack(position, new Point(double.NaN, double.NaN), new Point(110, double.NaN)));

            PlayToEnd(storyboard);
            element.Position.SetPoint(50, 60);
            PlayToEnd(storyboard);
            Assert.Equal(110, element.Position.x, 6);
            Assert.Equal(60, element.Position.y, 6);

            // A missing rotation keeps the element's own angle, which is in radians.
            element.Rotation.z = Math.PI / 2;
            XnaKeyframe rotation = new XnaKeyframe() { Element = element, Property = XnaKeyframe.TargetProperty.Rotation };
            XnaStoryboard turn = new XnaStoryboard();
            turn.Animation.Add(PointTrack(rotation, new Point(0, 0, double.NaN), new Point(0, 0, double.NaN)));
            PlayToEnd(turn);
            Assert.Equal(Math.PI / 2, element.Rotation.z, 6);
        }
    }
}
