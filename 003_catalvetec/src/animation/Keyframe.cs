namespace ca.talvetec.animation
{
    /**
     * @brief Keyframe is the keyframe interface for interpolation.
     */
    public class Keyframe
    {
        /** Time keyframe. */
        public double Time;

        /**
         * @brief Contructor
         */
        public Keyframe()
        {
            Time = 0.0;
        }

        /**
         * @brief Contructor
         *
         * @param time The keyframe time.
         */
        public Keyframe( double time )
        {
            Time = time;
        }

        /**
         * @brief Initializes this keyframe and gets it ready for interpolation use.
         */
        public virtual void Initialize()
        {
        }

        /**
         * @brief Interpolates between this keyframe and another between a given delta.
         *
         * Note: When interpolating only call this method on the keyframe before the one that you want.
         * For example if you have three keyframes A(time 0) B(time 5) C(time 9) calling A.Interpolate(B, 0.5)
         * will result in some value at 2.5. "_Keyframe.Interpolate(_Animation.Next(), (_Time - _Keyframe.Time) / (_Animation.Next().Time - _Keyframe.Time))".
         *
         * @param keyframe The keyframe to interpolate towards.
         * @param delta The amount to interpolate by. Math.Clamp between 0 and 1.
         * @return The interpolated keyframe.
         */
        public virtual Keyframe Interpolate( Keyframe keyframe, double delta )
        {
            return null;
        }
    }
}
