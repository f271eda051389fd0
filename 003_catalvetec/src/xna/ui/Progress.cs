/*
 * A value between Minimum and Maximum, shown by a drawn control such as XnaProgress.
 */
namespace ca.talvetec.xna.ui
{
    public class Progress : UIElement
    {
        public double Minimum;
        public double Maximum;
        public double Value;

        public Progress()
        {
            Minimum = 0.0;
            Maximum = 1.0;
            Value = 0.0;
        }

        /// <summary>
        /// Sets the value, clamped to the range.
        /// </summary>
        public void SetValue(double value)
        {
            if (value < Minimum) value = Minimum;
            else if (value > Maximum) value = Maximum;

            Value = value;
        }

        /// <summary>
        /// Returns where Value lies in the range, from 0 to 1.
        /// </summary>
        public double GetProgress()
        {
            if (Maximum == Minimum) return 0.0;

            double progress = (Value - Minimum) / (Maximum - Minimum);

            if (progress < 0.0) return 0.0;
            if (progress > 1.0) return 1.0;
            return progress;
        }
    }
}
