/*
 * Edge filter. CreateMatrix builds a 3×3 kernel, and ApplyFilter runs it over every pixel through
 * the base Filter's FilterPixel, reading only the source and writing a new image of the same size.
 * Sobel applies the given kernel and a quarter-turned copy and adds their absolute responses; the
 * Laplace kernels are applied once. Pixels are packed as opaque ARGB.
 */
using ca.talvetec.math;
using System;
namespace ca.talvetec.resource.filters
{
    public class FilterEdgeDetect : Filter
    {
        public enum Algorithm
        {
            Sobel,
            Laplace,
            LaplaceSoft
        }

        public FilterEdgeDetect()
        {

        }

        public Matrix CreateMatrix(Algorithm algorithm)
        {
            int m = 3;
            Matrix w = new Matrix(m, m);

            if (algorithm == Algorithm.Sobel)
            {
                // Horizontal gradient: the left column is negative, the right column positive, and
                // the middle row counts twice.
                w.SetValue(0, 0, -1.0);
                w.SetValue(0, 1, 0.0);
                w.SetValue(0, 2, 1.0);
                w.SetValue(1, 0, -2.0);
                w.SetValue(1, 1, 0.0);
                w.SetValue(1, 2, 2.0);
                w.SetValue(2, 0, -1.0);
                w.SetValue(2, 1, 0.0);
                w.SetValue(2, 2, 1.0);
            }
            else
            {
                // Every entry is −1 and the centre is 8, so the sum is zero and a flat area gives
                // 0.
                double v = 8;

                for (int i = 0; i < m; i++)
                {
                    for (int j = 0; j < m; j++)
                    {
                        w.SetValue(i, j, -1.0);
                    }
                }

                if (algorithm == Algorithm.LaplaceSoft)
                {
                    // Zeroing the corners leaves the four direct neighbours, so the centre drops
                    // to 4 to keep the sum at zero.
                    w.SetValue(0, 0, 0.0);
                    w.SetValue(0, m - 1, 0.0);
                    w.SetValue(m - 1, m - 1, 0.0);
                    w.SetValue(m - 1, 0, 0.0);

                    v = 4;
                }

                w.SetValue((int)Math.Floor(m / 2.0), (int)Math.Floor(m / 2.0), v);
            }
            return w;
        }

        public Image ApplyFilter(Image image, Matrix matrix, Algorithm algorithm)
        {
            int[] imgData;
            int x, y, i;

            int imgWidth = image.Width;
            int imgHeight = image.Height;
            int imgStride = imgWidth;
            double[] output = new double[4];
            double[] output2 = new double[4];
            Matrix m = new Matrix(3, 3);

            if (algorithm == Algorithm.Sobel)
            {
                for (y = 0; y < 3; y++)
                {
                    for (x = 0; x < 3; x++)
                    {
                        // m(y, x) = matrix(x, 2 − y) turns the kernel a quarter turn; the Sobel
                        // kernel from CreateMatrix becomes the rows 1 2 1, 0 0 0, −1 −2 −1, a
                        // vertical gradient.
                        m.SetValue(y, x, matrix.GetValue(x, 2 - y));
                    }
                }
            }

            Image result = new Image();
            result.Create(image.Width, image.Height);
            imgData = result.ImageData;

            for (y = 0; y < imgHeight; y++)
            {
                for (x = 0; x < imgWidth; x++)
                {
                    if (algorithm == Algorithm.Sobel)
                    {
                        FilterPixel(x, y, image, matrix, output);
                        FilterPixel(x, y, image, m, output2);

                        for (i = 0; i < output.Length; i++)
                        {
                            // Adding the absolute horizontal and vertical responses estimates the
                            // gradient's size for each channel before Clip.
                            output[i] = Clip(Math.Abs(output[i]) + Math.Abs(output2[i]));
                        }
                    }
                    else
                    {
                        FilterPixel(x, y, image, matrix, output);
                    }

                    // Alpha is set to 255 whatever the kernel produced.
                    output[3] = 255;
                    // The image is row-major with a stride equal to its width; alpha takes the top
                    // byte, followed by output[0], output[1] and output[2].
                    imgData[x + y * imgStride] = (Clip(output[3]) << 24) | (Clip(output[0]) << 16) | (Clip(output[1]) << 8) | (Clip(output[2]));
                }
            }

            return result;
        }
    }
}
