/*
 * Maps a normalized time through a curve that subclasses supply by overriding GetEase. Mode picks
 * whether the curve runs forward, mirrored or in two halves, and it defaults to EaseIn. The base
 * curve is linear.
 */
namespace ca.talvetec.animation.easing
{
    public class EasingFunction
    {
        public enum EasingMode
        {
            EaseIn,
            EaseOut,
            EaseInOut
        }

        public EasingMode Mode;

        protected virtual double GetEase(double time)
        {
            return time;
        }

        public EasingFunction()
        {
            Mode = EasingMode.EaseIn;
        }

        public double Ease(double time)
        {
            switch (Mode)
            {
                case EasingMode.EaseIn: return GetEase(time);
                case EasingMode.EaseOut: return 1-(GetEase(1 - time));
                // Each half runs the curve at double speed and half height; with a squared curve,
                // time 0.25 gives 0.125 and time 0.75 gives 0.875.
                case EasingMode.EaseInOut:
                default:

                if (time <= 0.5)
                {
                    return (GetEase(time * 2)) * 0.5;
                }
                                
                return 1 - (GetEase(1 - ((time - 0.5) * 2))) * 0.5;
            }
        }
    }
}
