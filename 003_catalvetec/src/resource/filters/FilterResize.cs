/*
 * Resizes an image by sampling: each target pixel maps back to a source pixel through the width
 * and height ratios. FilterPixel applies the matrix from CreateGaussianMatrix(3, 1.0) at that
 * pixel, and the clipped channels are packed into one int per pixel.
 */
using System;

namespace ca.talvetec.resource.filters {
	public class FilterResize : Filter {
		public FilterResize() {
		}

		public Image ApplyFilter(Image image, int newWidth, int newHeight) {
			int imageWidth = image.Width;
			int imageHeight = image.Height;
			int offset = 4;
			int size = newWidth * offset, rowStart, sourceY;
			double rx, ry;
			int[] resize;
			double[] result = new double[4];
			Image new_image = new Image();
			new_image.Create(newWidth, newHeight);
			resize = new_image.ImageData;

			// calculate the scale factor.
			rx = (double)imageWidth / (double)newWidth;
			ry = (double)imageHeight / (double)newHeight;

			// Calculate the size of the blur filter.
			double temp = Math.Sqrt((image.Width * image.Height) / (double)(newWidth * newHeight));
			int fs = (int)(temp * 2);
			if(fs < 3)
				fs = 3;

			// Create the blur filter.
			FilterBlur filter = new FilterBlur();
			ca.talvetec.math.Matrix matrix = filter.CreateGaussianMatrix(3, 1.0);

			// Filter each sampled pixel.
			for(int iy = 0; iy < newHeight; iy++) {
				sourceY = (int)(iy * ry);
				rowStart = iy * newWidth;
				for(int ix = 0; ix < newWidth; ix++) {
					// Source coordinates truncate, e.g. halving a 100-pixel width gives rx = 2, so
					// target column 7 reads source column 14.
					int i = (int)(ix * rx);
					FilterPixel(i, sourceY, image, matrix, result);
					int loc = ix + rowStart;
					// result[3] fills the top byte and result[0], [1] and [2] fill the next three,
					// each passed through Clip first.
					resize[loc] = Clip(result[3]) << 24 | Clip(result[0]) << 16 | Clip(result[1]) << 8 | Clip(result[2]);
				}
			}

			return new_image;
		}
	}
}
