namespace ca.talvetec.tests.io
{
    using ca.talvetec.resource.sound.effects;
    using Xunit;

    public class SoundCompressionTest
    {
        [Fact]
        public void ScalesOnlyTheExcessOverTheThreshold()
        {
            // Threshold 0.3 and ratio 0.5 by default.
            double[] output = new double[4];
            new SoundCompression().Process(new double[] { 0.2, 0.32, 0.9, -0.9 }, output, 4);
            double[] expected = { 0.2, 0.31, 0.6, -0.6 };
            for (int i = 0; i < 4; i++)
                Assert.Equal(expected[i], output[i], 9);

            // Dynamic: the peak reaches 1 and a sample just over the threshold stays just over it.
            SoundCompression dynamic = new SoundCompression();
            dynamic.Dynamic = true;
            dynamic.Process(new double[] { 0.8, 0.31 }, output, 2);
            Assert.Equal(1.0, output[0], 9);
            Assert.Equal(0.314, output[1], 9);
        }
    }
}
