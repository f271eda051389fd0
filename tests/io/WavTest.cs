/*
 * Checks WAV against RIFF bytes that Build assembles here. The test covers header parsing, reading
 * samples past an extra LIST chunk, and writing a file identical to one Build makes. It also
 * checks that a missing fmt or data chunk gives null instead of a hang.
 */
namespace ca.talvetec.tests.io
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using ca.talvetec.resource.files;
    using Xunit;

    public class WavTest
    {
        // A RIFF file built independently of WAV.cs (stereo, 22050 Hz, 16 bit), with optional chunks.
        private static byte[] Build(bool withFormat, bool withList, byte[] data)
        {
            MemoryStream file = new MemoryStream();
            BinaryWriter w = new BinaryWriter(file, Encoding.ASCII);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size is first written as 0 and patched at the end with the total length
            // minus 8, the length of the tag and the size field.
            w.Write(0);
            w.Write(Encoding.ASCII.GetBytes("WAVE"));
            if (withFormat)
            {
                w.Write(Encoding.ASCII.GetBytes("fmt "));
                // The fmt chunk is 16 bytes: format 1, 2 channels and 22050 samples a second.
                // Bytes per second are 22050 × 2 channels × 2 bytes = 88200, block align is 4 and
                // samples are 16 bits.
                w.Write(16);
                w.Write((short)1);
                w.Write((short)2);
                w.Write(22050);
                w.Write(22050 * 4);
                w.Write((short)4);
                w.Write((short)16);
            }
            if (withList)
            {
                w.Write(Encoding.ASCII.GetBytes("LIST"));
                // The LIST chunk's size of 4 covers only "INFO", so a reader moves past it by its
                // size.
                w.Write(4);
                w.Write(Encoding.ASCII.GetBytes("INFO"));
            }
            if (data != null)
            {
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(data.Length);
                w.Write(data);
            }
            w.Flush();
            byte[] bytes = file.ToArray();
            // With fmt, LIST and 8 data bytes, the file is 12 + 24 + 12 + 16 = 64 bytes long, and
            // its size field is 56.
            BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
            return bytes;
        }

        [Fact]
        public void ReadsAndWritesPcmSound()
        {
            // These are two stereo frames of 16-bit samples, 4 bytes per frame.
            byte[] samples = { 1, 0, 255, 255, 0, 128, 255, 127 };
            byte[] bytes = Build(true, true, samples);

            WAV.WaveFormat format = WAV.GetHeader(new MemoryStream(bytes));
            Assert.Equal(1, format.Format);
            Assert.Equal(2, format.NumChannel);
            Assert.Equal(22050, format.SamplesPerSecond);
            Assert.Equal(22050 * 4, format.AvgBytesPerSecond);
            Assert.Equal(4, format.BlockAlign);
            Assert.Equal(16, format.BitsPerSample);
            // Load returns just the data chunk's bytes and skips the LIST chunk in front of it.
            Assert.Equal(samples, WAV.Load(new MemoryStream(bytes)));

            MemoryStream written = new MemoryStream();
            WAV.Write(written, 2, 22050, 16, samples.Length, samples);
            // Write has to produce the Build layout without LIST, byte for byte, including the
            // RIFF size.
            Assert.Equal(Build(true, false, samples), written.ToArray());
        }

        [Fact]
        public void GivesNullForAMissingChunk()
        {
            byte[] noData = Build(true, true, null);
            byte[] noFormat = Build(false, true, new byte[] { 1, 2 });

            // Each call runs on a task with a 5 s limit, so a reader that loops forever over a
            // missing chunk fails the test instead of stalling it.
            Task<byte[]> load = Task.Run(() => WAV.Load(new MemoryStream(noData)));
            Task<WAV.WaveFormat> header = Task.Run(() => WAV.GetHeader(new MemoryStream(noFormat)));

            Assert.True(load.Wait(5000), "WAV.Load did not return");
            // A missing data chunk gives a null sample array, and a missing fmt chunk gives a null
            // header.
            Assert.Null(load.Result);
            Assert.True(header.Wait(5000), "WAV.GetHeader did not return");
            Assert.Null(header.Result);
        }
    }
}
