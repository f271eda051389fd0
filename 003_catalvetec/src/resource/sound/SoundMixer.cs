namespace ca.talvetec.resource.sound
{
    /// <summary>
    /// Moves sample buffers between the stages of the sound chain. Both methods take the source
    /// first: SoundEffect and Synthesizer call Copy(output, input) to hand one stage's output to
    /// the next stage's input, and Add to mix one buffer into another.
    /// </summary>
    public static class SoundMixer
    {
        /// <summary>
        /// Copies the first size samples of src into dst.
        /// </summary>
        public static void Copy(double[] src, double[] dst, int size)
        {
            for (int i = 0; i < size; i++)
            {
                dst[i] = src[i];
            }
        }

        /// <summary>
        /// Adds the first size samples of src to those of dst.
        /// </summary>
        public static void Add(double[] src, double[] dst, int size)
        {
            for (int i = 0; i < size; i++)
            {
                dst[i] += src[i];
            }
        }
    }
}
