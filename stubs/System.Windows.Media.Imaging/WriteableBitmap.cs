// Stands in for Silverlight's System.Windows.Media.Imaging.WriteableBitmap: a bitmap held as one
// premultiplied ARGB int per pixel, row by row. SetSource decodes a PNG (or any format
// StbImageSharp reads) into it.
using System.IO;
using StbImageSharp;

namespace System.Windows.Media.Imaging
{
    public class WriteableBitmap
    {
        public int[] Pixels { get; private set; }

        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>
        /// Replaces the size and pixels with the image decoded from the stream.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
            ImageResult image = ImageResult.FromStream(streamSource, ColorComponents.RedGreenBlueAlpha);
            int[] pixels = new int[image.Width * image.Height];

            for (int i = 0; i < pixels.Length; i++)
            {
                int r = image.Data[i * 4];
                int g = image.Data[i * 4 + 1];
                int b = image.Data[i * 4 + 2];
                int a = image.Data[i * 4 + 3];

                pixels[i] = a << 24 | (r * a / 255) << 16 | (g * a / 255) << 8 | (b * a / 255);
            }

            PixelWidth = image.Width;
            PixelHeight = image.Height;
            Pixels = pixels;
        }
    }
}
