namespace ca.talvetec.tests.core
{
    using ca.talvetec.animation;
    using ca.talvetec.animation.easing;
    using ca.talvetec.math;
    using Xunit;

    public class KeyframeAnimationTest
    {
        [Fact]
        public void InterpolatesEasedValuesBetweenSortedFrames()
        {
            KeyframeAnimation animation = new KeyframeAnimation();
            animation.Add(new KeyframeDouble(2.0, 30.0));
            animation.Add(new KeyframeDouble(0.0, 10.0));
            animation.Add(new KeyframeDouble(1.0, 20.0));
            animation.Easing = new QuadraticEase();

            Assert.Equal(2.0, animation.GetEndTime());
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
            Assert.Equal(new[] { 1.0, -1.0, 10.0, 0.125 }, new[] { p.x, p.y, p.z, p.w });

            ease.Mode = EasingFunction.EasingMode.EaseOut;
            Assert.Equal(7.0, ((KeyframePoint)animation.Interpolate(0.5)).Point.x, 9);

            ease.Mode = EasingFunction.EasingMode.EaseInOut;
            Assert.Equal(0.5, ((KeyframePoint)animation.Interpolate(0.25)).Point.x, 9);
            Assert.Equal(7.5, ((KeyframePoint)animation.Interpolate(0.75)).Point.x, 9);
        }
    }
}
