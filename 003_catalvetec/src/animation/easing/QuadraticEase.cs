/*
 * Supplies a squared curve, so time 0.5 eases to 0.25.
 */
namespace ca.talvetec.animation.easing
{
    public class QuadraticEase : EasingFunction
    {
        protected override double GetEase(double time)
        {
            return time * time;
        }
    }
}
