/*
 * Holds an image as one int per pixel, stored row by row at index x + y × width. Each int is
 * packed with alpha in the top byte, then red, green and blue. It converts from red-first byte
 * arrays, such as the ones BMP.Load returns, and back to four bytes per pixel. It also copies
 * blocks between images and reads or writes single pixels, either by integer position or by
 * fractions from 0 to 1 of the width and height. Reads outside the image return 0, and writes
 * there are ignored.
 */
using ca.talvetec.math;
using ca.talvetec.resource.files;


namespace ca.talvetec.resource
{
    public class Image
    {
        private int[] mImage;
        private int   mWidth;
        private int   mHeight;
        private int   mBitsPerPixel;

        public int[] ImageData
        {
            get { return mImage; }
        }

        public int Width
        {
            get { return mWidth; }
        }

        public int Height
        {
            get { return mHeight; }
        }

        public int BitsPerPixel
        {
            get { return mBitsPerPixel; }
        }

        public int Size
        {
            get { return mWidth * mHeight; }
        }

        public double AspectRatio
        {
            // With a height of 0, the double division gives infinity, or NaN when the width is
            // also 0.
            get { return ((double)mWidth / (double)mHeight); }
        }

        public Image()
        {
            mImage         = null;
            mWidth         = 0;
            mHeight        = 0;
            mBitsPerPixel  = 32;
        }

        /// <summary>
        /// Shares the other image's pixel array rather than copying it, so writes through either
        /// image are seen by both.
        /// </summary>
        public Image(Image image)
        {
            Create(image.ImageData, image.mWidth, image.mHeight);
        }

        public void Create(int[] image, int width, int height)
        {
            mImage  = image;
            mWidth  = width;
            mHeight = height;
        }

        /// <summary>
        /// bpp arrives in bits and is turned into bytes per pixel. At 24 bits, pixel (1, 0) of a
        /// 2-pixel-wide image starts at index 3, and bytes 10, 20, 30 become 0xFF0A141E with alpha
        /// forced to 255. At 32 bits, the fourth byte supplies alpha.
        /// </summary>
        public void Create(byte[] image, int width, int height, int bpp)
        {
            mWidth        = width;
            mHeight       = height;
            mImage        = new int[width * height];

            int index = 0;

            bpp /= 8;

            for(int y = 0; y < height; y++)
            {
                for(int x = 0; x < width; x++)
                {
                    index = y * width * bpp + x * bpp;

                    if(bpp == 4)
                    {
                        mImage[y * width + x] =  image[index + 3] << 24 |
                                                 image[index + 0] << 16 |
                                                 image[index + 1] << 8  |
                                                 image[index + 2];
                    }
                    else
                    {
                        mImage[y * width + x] = unchecked((int)0xff000000) |
                                                image[index + 0] << 16 |
                                                image[index + 1] << 8  |
                                                image[index + 2];
                    }
                }
            }
        }

        /// <summary>
        /// The new array is zero-filled, so every pixel starts as transparent black.
        /// </summary>
        public void Create(int width, int height)
        {
            mImage  = new int[width * height];
            mWidth  = width;
            mHeight = height;
        }

        /// <summary>
        /// Afterwards every GetPixel returns 0 and SetPixel does nothing, because the width and
        /// height are 0.
        /// </summary>
        public void Release()
        {
            mImage         = null;
            mWidth         = 0;
            mHeight        = 0;
        }

        public void Copy(Image image)
        {
            Copy(image, 0, 0, 0, 0, image.mWidth, image.mHeight);
        }

        public void Copy(Image image, int dstX, int dstY, int srcX, int srcY)
        {
            Copy(image, dstX, dstY, srcX, srcY, image.mWidth, image.mHeight);
        }

        /// <summary>
        /// Going by the indexing, srcX and srcY with srcWidth and srcHeight select the block read
        /// from the given image, and dstX and dstY place it in this image. Nothing happens if this
        /// image has no pixels.
        /// </summary>
        public void Copy(Image image, int dstX, int dstY, int srcX, int srcY, int srcWidth, int srcHeight)
        {
            if(mImage == null)
            {
                return;
            }

            int targetX, i, x;

            int[] src = image.ImageData;

            int sourceRight  = srcX + srcWidth;
            int sourceBottom = srcY + srcHeight;

            int width = mWidth;
            int sourceWidth = image.mWidth;

            if(sourceRight - srcX > width - dstX)
            {
                sourceRight = srcX + width - dstX;
            }

            if(sourceRight > sourceWidth)
            {
                sourceRight = sourceWidth;
            }

            if(sourceBottom > image.mHeight)
            {
                sourceBottom = image.mHeight;
            }

            // Rows are counted from the top in both images, and copying stops at this image's last
            // row.
            for(i = srcY; i < sourceBottom && dstY < mHeight; ++dstY, ++i)
            {
                targetX = dstX;

                for(x = srcX; x < sourceRight; x++)
                {
                    SetPixel(targetX++, dstY, src[i * sourceWidth + x]);
                }
            }
        }

        public void Copy(int[] image, int width, int height)
        {
            mImage  = image;
            mWidth  = width;
            mHeight = height;
        }

        public int GetPixel(int x, int y)
        {
            if(x >= 0 && x < mWidth && y >= 0 && y < mHeight)
            {
                return mImage[x + y * mWidth];
            }

            return 0;
        }

        /// <summary>
        /// Fractions map from the first pixel to the last, with parts truncated. With a width of
        /// 101, x = 0.5 reads column 50 and x = 1 reads column 100.
        /// </summary>
        public int GetPixel(double x, double y)
        {
            return GetPixel((int)(x * (mWidth - 1)), (int)(y * (mHeight - 1)));
        }

        public byte[] GetRGBA(int x, int y)
        {
            int rgba = GetPixel(x, y);

            // Channels come back as red, green, blue, alpha. The 0xff000000 mask is an unsigned
            // literal, so the and is done in long, and the shift gives alpha as 0..255 without
            // sign extension.
            return new byte[]{
                    (byte)((rgba & 0x00ff0000) >> 16),
                    (byte)((rgba & 0x0000ff00) >> 8),
                    (byte)(rgba & 0x000000ff),
                    (byte)((rgba & 0xff000000) >> 24)
            };
        }

        public byte[] GetRGBA(double x, double y)
        {
            return GetRGBA((int)(x * (mWidth - 1)), (int)(y * (mHeight - 1)));
        }

        public void SetPixel(int x, int y, int pixel)
        {
            if(x >= 0 && x < mWidth && y >= 0 && y < mHeight)
            {
                // Write the red, green, blue and alpha channels.
                mImage[x + y * mWidth] = pixel;
            }
        }

        /// <summary>
        /// Channels are expected in 0..255, since nothing masks them before shifting.
        /// </summary>
        public void SetPixel(int x, int y, int r, int g, int b, int a)
        {
            if(x >= 0 && x < mWidth && y >= 0 && y < mHeight)
            {
                // Write the red, green, blue and alpha channels.
                mImage[x + y * mWidth] = a << 24 | r << 16 | g << 8 | b;
            }
        }

        /// <summary>
        /// Channels from 0 to 1 are scaled by 255 and truncated, so 0.5 becomes 127.
        /// </summary>
        public void SetPixel(int x, int y, double r, double g, double b, double a)
        {
            SetPixel(x, y, (int)(r * 255), (int)(g * 255), (int)(b * 255), (int)(a * 255));
        }

        public void SetPixel(double x, double y, int pixel)
        {
            SetPixel((int)(x * (mWidth - 1)), (int)(y * (mHeight - 1)), pixel);
        }

        public void SetPixel(double x, double y, int r, int g, int b, int a)
        {
            SetPixel((int)(x * (mWidth - 1)), (int)(y * (mHeight - 1)), r, g, b, a);
        }

        public void SetPixel(double x, double y, double r, double g, double b, double a)
        {
            SetPixel((int)(x * (mWidth - 1)), (int)(y * (mHeight - 1)), (int)(r * 255), (int)(g * 255), (int)(b * 255), (int)(a * 255));
        }

        /// <summary>
        /// Always four bytes per pixel in red, green, blue, alpha order, whatever BitsPerPixel
        /// says. This is the layout Create reads back at 32 bits.
        /// </summary>
        public byte[] ToByteArray()
        {
            int i, j;
            int index;
            byte[] array = new byte[mWidth * mHeight * 4];

            for(j = 0; j < mHeight; ++j)
            {
                for(i = 0; i < mWidth; ++i)
                {
                    index = j * mWidth * 4 + i * 4;

                    array[index + 0] = (byte)((mImage[j * mWidth + i] & 0x00ff0000) >> 16);
                    array[index + 1] = (byte)((mImage[j * mWidth + i] & 0x0000ff00) >> 8);
                    array[index + 2] = (byte)(mImage[j * mWidth + i] & 0x000000ff);
                    array[index + 3] = (byte)((mImage[j * mWidth + i] & 0xff000000) >> 24);
                }
            }

            return array;
        }
    }
}
