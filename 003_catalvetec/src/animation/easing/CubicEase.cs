/*
 * Eases by cubing the time, e.g. 0.5 gives 0.125.
 */
namespace ca.talvetec.animation.easing
{
    public class CubicEase : EasingFunction
    {
        protected override double GetEase(double time)
        {
            return (time * time * time);
        }
    }
}
