/*
 * Checks Image creation, pixel access and block copy, then each filter: the Gaussian kernel,
 * convolution for blur, sharpen and Sobel edges, resizing and rotation. Fill builds an image from
 * a per-pixel function. Most checks compare packed 32-bit pixels or the byte channels that GetRGBA
 * returns.
 */
namespace ca.talvetec.tests.renderer
{
    using ca.talvetec.math;
    using ca.talvetec.resource;
    using ca.talvetec.resource.filters;
    using Xunit;

    public class ImageFilterTest
    {
        private static Image Fill(int width, int height, System.Func<int, int, int> pixel)
        {
            Image image = new Image();
            image.Create(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    image.SetPixel(x, y, pixel(x, y));
            return image;
        }

        /// <summary>
        /// These are opaque pure red and blue as packed ARGB. The unchecked cast is needed because
        /// the values exceed int.MaxValue.
        /// </summary>
        private const int Red = unchecked((int)0xFFFF0000);
        private const int Blue = unchecked((int)0xFF0000FF);

        [Fact]
        public void CreatesCopiesAndReadsPixels()
        {
            Image image = new Image();
            image.Create(new byte[] { 10, 20, 30, 40, 50, 60 }, 2, 1, 24);
            // The 24-bit buffer holds three bytes per pixel. The packed pixel keeps them in order
            // below an opaque alpha, and GetRGBA returns them as R, G, B, A.
            Assert.Equal(unchecked((int)0xFF0A141E), image.GetPixel(0, 0));
            Assert.Equal(new byte[] { 40, 50, 60, 255 }, image.GetRGBA(1.0, 0.0));
            // Reading past the right edge gives 0 rather than throwing.
            Assert.Equal(0, image.GetPixel(2, 0));

            Image target = Fill(4, 4, (x, y) => 0);
            // The arguments are target x, target y, source x, source y, width and height, as the
            // two checks below show.
            target.Copy(image, 1, 3, 0, 0, 2, 1);
            Assert.Equal(image.GetPixel(0, 0), target.GetPixel(1, 3));
            Assert.Equal(image.GetPixel(1, 0), target.GetPixel(2, 3));
        }

        [Fact]
        public void CopyPlacesRowsFromTheTopAndStopsAtTheEdges()
        {
            Image source = Fill(4, 2, (x, y) => y == 0 ? Red : Blue);
            Image target = Fill(4, 4, (x, y) => 0);

            // A 4-wide block placed at column 2 has room for 2 pixels; the rest must not wrap
            // onto the next row.
            target.Copy(source, 2, 1, 0, 0, 4, 2);

            int changed = 0;
            foreach (int pixel in target.ImageData)
                if (pixel != 0) changed++;
            // Only columns 2 and 3 of rows 1 and 2 can take the block, so exactly four pixels
            // change. Source row 0 (red) lands on target row 1.
            Assert.Equal(4, changed);
            Assert.Equal(Red, target.GetPixel(2, 1));
            Assert.Equal(Blue, target.GetPixel(3, 2));

            // Past the bottom only the first row lands.
            target.Copy(source, 0, 3, 0, 0, 2, 2);
            Assert.Equal(Red, target.GetPixel(1, 3));
        }

        [Fact]
        public void GaussianKernelIsCentredAndSymmetric()
        {
            Matrix kernel = new FilterBlur().CreateGaussianMatrix(3, 1.0);

            Assert.Equal(3, kernel.NumRows);
            // The centre cell is the Gaussian at offset (0, 0). The corners mirror each other, as
            // do the edge cells, and the centre is the peak.
            Assert.Equal(Gaussian.GetValue(0, 0, 1.0), kernel.GetValue(1, 1), 9);
            Assert.Equal(kernel.GetValue(0, 0), kernel.GetValue(2, 2), 9);
            Assert.Equal(kernel.GetValue(0, 1), kernel.GetValue(1, 2), 9);
            Assert.True(kernel.GetValue(1, 1) > kernel.GetValue(0, 1));
        }

        [Fact]
        public void BlursSharpensAndDetectsEdges()
        {
            FilterEdgeDetect convolve = new FilterEdgeDetect();
            Image dot = Fill(5, 5, (x, y) => x == 2 && y == 2 ? unchecked((int)0xFFFFFFFF) : unchecked((int)0xFF000000));

            // The lone white pixel spreads into its neighbours, so the centre and its neighbours
            // become partial greys, with matching left and right neighbours. The corner two pixels
            // away is out of reach of a 3 × 3 kernel and stays black.
            Image blurred = convolve.ApplyFilter(dot, new FilterBlur().CreateGaussianMatrix(3, 1.0), FilterEdgeDetect.Algorithm.Laplace);
            Assert.InRange(blurred.GetRGBA(2, 2)[0], 1, 254);
            Assert.InRange(blurred.GetRGBA(1, 2)[0], 1, 254);
            Assert.Equal(blurred.GetPixel(1, 2), blurred.GetPixel(3, 2));
            Assert.Equal(0, blurred.GetRGBA(0, 0)[0]);

            Image step = Fill(4, 1, (x, y) => x < 2 ? unchecked((int)0xFF646464) : unchecked((int)0xFF969696));
            Image sharp = convolve.ApplyFilter(step, new FilterSharpen().CreateMatrix(3, -2.0, 5.0), FilterEdgeDetect.Algorithm.Laplace);
            // Sharpening pushes the two sides of the step further apart: the dark pixel beside the
            // edge drops below its level and the light one rises above its own.
            Assert.True(sharp.GetRGBA(1, 0)[0] < 100);
            Assert.True(sharp.GetRGBA(2, 0)[0] > 150);

            FilterEdgeDetect sobel = new FilterEdgeDetect();
            Image edges = sobel.ApplyFilter(step, sobel.CreateMatrix(FilterEdgeDetect.Algorithm.Sobel), FilterEdgeDetect.Algorithm.Sobel);
            // Sobel finds nothing at the flat left end and a strong response beside the step.
            Assert.Equal(0, edges.GetRGBA(0, 0)[0]);
            Assert.True(edges.GetRGBA(1, 0)[0] > 100);
        }

        [Fact]
        public void ResizesAnImage()
        {
            Image image = Fill(8, 8, (x, y) => y < 4 ? Red : Blue);

            Image small = new FilterResize().ApplyFilter(image, 4, 4);

            Assert.Equal(4, small.Width);
            // Halving 8 × 8 to 4 × 4 keeps the red top half and the blue bottom half, which is
            // checked at the four corners.
            Assert.Equal(Red, small.GetPixel(0, 0));
            Assert.Equal(Red, small.GetPixel(3, 0));
            Assert.Equal(Blue, small.GetPixel(0, 3));
            Assert.Equal(Blue, small.GetPixel(3, 3));
        }

        [Fact]
        public void RotatesAnImage()
        {
            // Adding x × 16 + y to red gives each of the 16 pixels its own value, so any misplaced
            // pixel shows up.
            Image image = Fill(4, 4, (x, y) => Red + x * 16 + y);

            Image same = new FilterRotate().ApplyFilter(image, 0, 0, 0, FilterRotate.RotateMode.Normal);
            Image quarter = new FilterRotate().ApplyFilter(image, 0, 0, 90, FilterRotate.RotateMode.Normal);
            Image half = new FilterRotate().ApplyFilter(image, 0, 0, 180, FilterRotate.RotateMode.Normal);

            Assert.Equal(image.ImageData, same.ImageData);

            // Every pixel lands where the turn about the centre puts it.
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                {
                    // On a 4 × 4 grid a turn about the centre maps pixels exactly. A quarter turn
                    // takes (x, y) from (3 − y, x), and a half turn takes it from (3 − x, 3 − y).
                    Assert.Equal(image.GetPixel(3 - y, x), quarter.GetPixel(x, y));
                    Assert.Equal(image.GetPixel(3 - x, 3 - y), half.GetPixel(x, y));
                }
        }

        [Fact]
        public void AutoFitKeepsTheCornersOfARotatedImage()
        {
            // A green corner that a 45 degree turn would carry out of a frame of the same size.
            Image image = Fill(16, 16, (x, y) => x < 2 && y < 2 ? unchecked((int)0xFF00FF00) : Red);

            Image fitted = new FilterRotate().ApplyFilter(image, 0, 0, 45, FilterRotate.RotateMode.AutoFit);

            Assert.Equal(16, fitted.Width);
            // AutoFit keeps the 16-pixel width. At least one pixel whose green channel outweighs
            // its red must remain, showing that the green corner stays inside the frame.
            Assert.Contains(fitted.ImageData, pixel => ((pixel >> 8) & 0xff) > ((pixel >> 16) & 0xff));
        }
    }
}
