namespace ca.talvetec.tests.framework
{
    using System;
    using System.IO;
    using System.Text;
    using ca.talvetec.mvc.model;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Test data for the framework tests: a fresh folder per test for small XML, PNG and WAV files,
    /// and the GraphicsDeviceManager handed to AppModel as the game does.
    /// </summary>
    public sealed class FrameworkData : IDisposable
    {
        private readonly GraphicsFixture mFixture;

        public readonly string Folder;

        public FrameworkData(GraphicsFixture fixture)
        {
            mFixture = fixture;
            Folder = Path.Combine(Path.GetTempPath(), "framework-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            AppModel.Instance.Interface.Graphics = fixture.Graphics;
        }

        /// <summary>Writes a text file and returns its full path.</summary>
        public string Text(string name, string text)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, text, new UTF8Encoding(false));
            return path;
        }

        /// <summary>Writes a PNG of the given size filled with one colour and returns its full path.</summary>
        public string Png(string name, int width, int height, Color colour)
        {
            string path = Path.Combine(Folder, name);
            mFixture.Invoke(() =>
            {
                using (Texture2D texture = new Texture2D(mFixture.GraphicsDevice, width, height))
                using (FileStream file = File.Create(path))
                {
                    Color[] pixels = new Color[width * height];
                    Array.Fill(pixels, colour);
                    texture.SetData(pixels);
                    texture.SaveAsPng(file, width, height);
                }
            });
            return path;
        }

        /// <summary>Writes a short mono 16-bit PCM WAV and returns its full path.</summary>
        public string Wav(string name)
        {
            string path = Path.Combine(Folder, name);
            const int rate = 22050;
            short[] samples = new short[rate / 100];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (short)(8000 * Math.Sin(i * 0.25));
            }
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + samples.Length * 2);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                writer.Write(rate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(samples.Length * 2);
                foreach (short sample in samples)
                {
                    writer.Write(sample);
                }
            }
            return path;
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch { }
        }
    }
}
