using ca.talvetec.math;

namespace ca.talvetec.resource.filters
{
    /// <summary>
    /// Turns a height image into a normal map. The height is the mean of red, green and blue; its
    /// slope along x and y comes from Sobel kernels, and the normal (-dx, -dy, 1), normalised, is
    /// stored as (n + 1) / 2 in red, green and blue with an opaque alpha.
    /// </summary>
    public class FilterNormalMap : Filter
    {
        public FilterNormalMap()
        {
        }

        public Image ApplyFilter(Image image)
        {
            Matrix sobelX = new FilterEdgeDetect().CreateMatrix(FilterEdgeDetect.Algorithm.Sobel);
            Matrix sobelY = sobelX.Transpose();
            double[] gx = new double[4];
            double[] gy = new double[4];

            Image result = new Image();
            result.Create(image.Width, image.Height);

            // A Sobel kernel weighs a difference over two pixels by 4 in all, so a rise of the
            // full 0..255 range from one pixel to the next tilts the normal by about 63 degrees.
            double scale = 1.0 / (255.0 * 4.0);

            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    FilterPixel(x, y, image, sobelX, gx);
                    FilterPixel(x, y, image, sobelY, gy);

                    double dx = (gx[0] + gx[1] + gx[2]) / 3.0 * scale;
                    double dy = (gy[0] + gy[1] + gy[2]) / 3.0 * scale;

                    Point normal = new Point(-dx, -dy, 1.0).Normalize();

                    result.SetPixel(x, y, Clip((normal.x + 1.0) * 127.5), Clip((normal.y + 1.0) * 127.5), Clip((normal.z + 1.0) * 127.5), 255);
                }
            }

            return result;
        }
    }
}
