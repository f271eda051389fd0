/*
 * Rotates an image by inverse mapping. Each destination pixel centre, measured from the
 * destination's centre, is turned by the inverted rotation and sampled at the floor-rounded source
 * pixel around the source's centre, so every destination pixel gets exactly one lookup. AutoFit
 * first grows the canvas to hold the turned corners, then resizes it back to the source size; the
 * other modes keep the source size.
 */
using ca.talvetec.math;
using System;
namespace ca.talvetec.resource.filters
{
    public class FilterRotate : Filter
    {
        public enum RotateMode
        {
            Normal,
            AutoFit,
            AutoCrop
        }

        public FilterRotate()
        {

        }

        public Image ApplyFilter(Image image, double x, double y, double z, RotateMode mode)
        {
            byte[] colors;
            Matrix matrix = new Matrix(4, 4);
            matrix.Rotate(x, y, z);
            matrix = matrix.Inverse();

            double w0 = image.Width / 2.0;
            double h0 = image.Height / 2.0;
            Image r = new Image();
            Point a, b;

            if (mode == RotateMode.AutoFit)
            {
                // Two corners suffice, because the other two are their negatives; the absolute
                // turned coordinates give the half-extents.
                a = new Point(w0, h0);
                a = matrix.ApplyRotation(a);
                a.x = Math.Abs(a.x);
                a.y = Math.Abs(a.y);
                b = new Point(w0, -h0);
                b = matrix.ApplyRotation(b);
                b.x = Math.Abs(b.x);
                b.y = Math.Abs(b.y);

                if (b.x > a.x)
                {
                    a.x = b.x;
                }

                if (b.y > a.y)
                {
                    a.y = b.y;
                }

                // The canvas never shrinks below the source; a 100×100 image turned 45° about z
                // needs half-extents of about 70.7, so the canvas is 141×141.
                if (a.x < w0)
                {
                    a.x = w0;
                }

                if (a.y < h0)
                {
                    a.y = h0;
                }

                r.Create((int)(a.x * 2), (int)(a.y * 2));
            }
            else
            {
                r.Create(image.Width, image.Height);
            }

            double w1 = r.Width / 2.0;
            double h1 = r.Height / 2.0;
            Point c1;

            for (int i = 0; i < r.Height; i++)
            {
                for (int j = 0; j < r.Width; j++)
                {
                    c1 = new Point(j + 0.5 - w1, i + 0.5 - h1);
                    c1 = matrix.ApplyRotation(c1);
                    colors = image.GetRGBA((int)Math.Floor(w0 + c1.x), (int)Math.Floor(h0 + c1.y));

                    // Where GetRGBA returns null, the destination pixel is left unset.
                    if (colors != null)
                    {
                        r.SetPixel(j, i, colors[0], colors[1], colors[2], colors[3]);
                    }
                }
            }

            if (mode == RotateMode.AutoFit)
            {
                FilterResize resize = new FilterResize();
                r = resize.ApplyFilter(r, image.Width, image.Height);
            }

            return r;
        }
    }
}
