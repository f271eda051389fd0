/*
 * Checks KeyframeAnimation interpolation: frames are sorted by time in whatever order they are
 * added, times outside the range clamp to the end frames, and the easing shapes progress between
 * two frames.
 */
namespace ca.talvetec.tests.core
{
    using ca.talvetec.animation;
    using ca.talvetec.animation.easing;
    using ca.talvetec.animation.skeleton;
    using ca.talvetec.common;
    using ca.talvetec.math;
    using Xunit;

    public class KeyframeAnimationTest
    {
        [Fact]
        public void InterpolatesEasedValuesBetweenSortedFrames()
        {
            KeyframeAnimation animation = new KeyframeAnimation();
            animation.Add(new KeyframeDouble(2.0, 30.0));
            // Added out of order on purpose; the end time of 2.0 and the values below depend on
            // the frames being sorted by time.
            animation.Add(new KeyframeDouble(0.0, 10.0));
            animation.Add(new KeyframeDouble(1.0, 20.0));
            animation.Easing = new QuadraticEase();

            Assert.Equal(2.0, animation.GetEndTime());
            // Between 10 at time 0 and 20 at time 1, progress 0.5 eased quadratically in becomes
            // 0.25, so 10 + 0.25 × 10 = 12.5.
            Assert.Equal(12.5, ((KeyframeDouble)animation.Interpolate(0.5)).Value, 9);
            Assert.Equal(0.5, animation.Interpolate(0.5).Time);
            Assert.Equal(20.0, ((KeyframeDouble)animation.Interpolate(1.0)).Value);
            Assert.Equal(10.0, ((KeyframeDouble)animation.Interpolate(-1.0)).Value);
            Assert.Equal(30.0, ((KeyframeDouble)animation.Interpolate(5.0)).Value);
        }

        [Fact]
        public void InterpolatesPointsWithEachEasingMode()
        {
            KeyframeAnimation animation = new KeyframeAnimation();
            animation.Add(new KeyframePoint(0.0, new Point(0, 0, 0, 0)));
            animation.Add(new KeyframePoint(1.0, new Point(8, -8, 80, 1)));
            CubicEase ease = new CubicEase();
            animation.Easing = ease;

            Point p = ((KeyframePoint)animation.Interpolate(0.5)).Point;
            // Cubic ease in gives 0.5³ = 0.125 of the way, applied to each of x, y, z and w: 1,
            // -1, 10, 0.125.
            Assert.Equal(new[] { 1.0, -1.0, 10.0, 0.125 }, new[] { p.x, p.y, p.z, p.w });

            ease.Mode = EasingFunction.EasingMode.EaseOut;
            // Ease out mirrors it: 1 − 0.5³ = 0.875, and 0.875 × 8 = 7.
            Assert.Equal(7.0, ((KeyframePoint)animation.Interpolate(0.5)).Point.x, 9);

            ease.Mode = EasingFunction.EasingMode.EaseInOut;
            // Ease in-out applies ease in to each half: at 0.25, 0.5³ / 2 = 0.0625 and 0.0625 × 8
            // = 0.5; at 0.75, 1 − 0.0625 = 0.9375 gives 7.5.
            Assert.Equal(0.5, ((KeyframePoint)animation.Interpolate(0.25)).Point.x, 9);
            Assert.Equal(7.5, ((KeyframePoint)animation.Interpolate(0.75)).Point.x, 9);
        }

        [Fact]
        public void BoneKeysCarryTheirScaleToTheBone()
        {
            Bone bone = new Bone();
            KeyframeAnimation animation = new KeyframeAnimation();
            animation.Add(new KeyframeBone(0.0, bone, new Point(), new Point(), new Point(1, 1, 1)));
            animation.Add(new KeyframeBone(1.0, bone, new Point(), new Point(), new Point(3, 3, 3)));
            // No easing is set here, and the expected 2 is the linear midpoint of scales 1 and 3.
            Assert.Equal(2.0, ((KeyframeBone)animation.Interpolate(0.5)).Scale.y, 9);

            // a skeleton storyboard past its last key leaves the bone at that key's scale
            StoryboardSkeleton storyboard = new StoryboardSkeleton();
            KeyframeAnimation still = new KeyframeAnimation();
            still.Add(new KeyframeBone(0.0, bone, new Point(), new Point(), new Point(2, 2, 2)));
            storyboard.Animation.Add(still);
            storyboard.Play();
            // One pump of the timers must be enough for the storyboard to apply its only key to
            // the bone's matrix.
            Timer.SigTimer();
            Assert.Equal(2.0, bone.BoneMatrix.ScaleValue.z);
        }
    }
}
