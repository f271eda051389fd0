using ca.talvetec.math;

namespace ca.talvetec.resource.filters
{
    /// <summary>
    /// Base of the image filters: convolution of one pixel with a kernel, and clipping of a
    /// channel value to a byte.
    /// </summary>
    public class Filter
    {
        public Filter()
        {
        }

        /// <summary>
        /// Convolves the pixel at x, y with the kernel, centred on the kernel's middle cell (row
        /// offsets go along y, column offsets along x). Pixels past an edge repeat the edge pixel.
        /// When the kernel's values add up to something other than 0, the sums are divided by
        /// that total, so a blur keeps the brightness; kernels that add up to 0, such as edge
        /// detection, give the raw sums.
        /// </summary>
        /// <param name="output">Receives red, green, blue and alpha, in 0..255 before clipping.</param>
        protected void FilterPixel(int x, int y, Image image, Matrix kernel, double[] output)
        {
            int rows = kernel.NumRows;
            int columns = kernel.NumColumns;
            int rowCentre = (rows - 1) / 2;
            int columnCentre = (columns - 1) / 2;
            double total = 0.0;

            output[0] = 0.0;
            output[1] = 0.0;
            output[2] = 0.0;
            output[3] = 0.0;

            for (int row = 0; row < rows; row++)
            {
                int py = y + row - rowCentre;
                py = py < 0 ? 0 : (py >= image.Height ? image.Height - 1 : py);

                for (int column = 0; column < columns; column++)
                {
                    int px = x + column - columnCentre;
                    px = px < 0 ? 0 : (px >= image.Width ? image.Width - 1 : px);

                    double weight = kernel.GetValue(row, column);
                    int pixel = image.GetPixel(px, py);

                    output[0] += ((pixel >> 16) & 0xff) * weight;
                    output[1] += ((pixel >> 8) & 0xff) * weight;
                    output[2] += (pixel & 0xff) * weight;
                    output[3] += ((pixel >> 24) & 0xff) * weight;
                    total += weight;
                }
            }

            if (total != 0.0)
            {
                output[0] /= total;
                output[1] /= total;
                output[2] /= total;
                output[3] /= total;
            }
        }

        /// <summary>
        /// Clamps a channel value to 0..255 and rounds it to the nearest whole number.
        /// </summary>
        protected int Clip(double value)
        {
            if (value <= 0.0)
            {
                return 0;
            }

            if (value >= 255.0)
            {
                return 255;
            }

            return (int)(value + 0.5);
        }
    }
}
