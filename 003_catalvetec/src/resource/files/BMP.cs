/*
 * Reads and writes uncompressed BMP images as raw pixel byte arrays. GetHeader reads the 54 bytes
 * of file and info header in order. Load checks those fields, reads the pixel bytes that follow,
 * and, at 24 and 32 bits, swaps each pixel's first and third bytes so colour comes out red first. Write emits a header
 * and swaps back to the file's blue-first order. Pixel arrays have no row padding (the file's rows
 * are padded to 4 bytes), and rows keep their stored order.
 */
using System.IO;
using System.IO.IsolatedStorage;
using ca.talvetec.utility;


namespace ca.talvetec.resource.files
{
    public static class BMP
    {
        public class BmpHeader
        {
            public char[] Identifier = new char[2];
            public int   FileSize;
            public int   Reserved;
            public int   BitmapOffset;
            public int   HeaderSize;
            public int   Width;
            public int   Height;
            public short Planes;
            public short BitsPerPixel;
            public int   Compression;
            public int   BitmapSize;
            public int   HResolution;
            public int   VResolution;
            public int   Colours;
            public int   NumColours;
        }

        /// <summary>
        /// Expects the stream at the start of the file. It closes the stream only when an image is
        /// returned; on rejection the stream is left open.
        /// </summary>
        public static byte[] Load(Stream stream)
        {
            BmpHeader header = GetHeader(stream);
            
            if(header != null && header.Identifier[0] == 'B' && header.Identifier[1] == 'M')
            {
                // Computed as a long so width times height cannot overflow before the checks. A 2
                // × 2 image at 24 bits needs 2 × 2 × 3 = 12 bytes.
                long size = (long)header.Width * header.Height * (header.BitsPerPixel / 8);

                if(header.Width <= 0 || header.Height <= 0 || header.BitsPerPixel < 8 ||
                   size > int.MaxValue || size > stream.Length - stream.Position)
                {
                    return null;
                }

                // Pixel bytes are read from BitmapOffset row by row, skipping each row's padding to 4
                // bytes, so the array is exactly width × height × bytes per pixel.
                byte[] image = new byte[(int)size];
                int row = (int)(size / header.Height);

                stream.Position = header.BitmapOffset;

                for(int j = 0; j < header.Height; j++)
                {
                    stream.Read(image, j * row, row);
                    stream.Position += (4 - row % 4) % 4;
                }

                stream.Close();

                int increment = 3;

                if(header.BitsPerPixel == 32)
                {
                    increment = 4;
                }

                // The guard i + 2 < length stops at the last whole pixel. A pixel stored as 30,
                // 20, 10 becomes 10, 20, 30; in 32-bit data the fourth byte is stepped over. Below
                // 24 bits a pixel holds no such triple (at 8 bits it is a palette index), and the
                // bytes stay as stored, as Write stores them.
                for(int i = 0; header.BitsPerPixel >= 24 && i + 2 < image.Length; i += increment)
                {
                    byte temp = image[i];

                    image[i] = image[i + 2];
                    image[i + 2] = temp;
                }

                return image;
            }

            return null;
        }

        /// <summary>
        /// Expects image in red-first byte order with no row padding, which is the layout Load
        /// returns. Writing starts at the stream's current position, and the stream is left open.
        /// </summary>
        public static void Write(Stream stream, int width, int height, int bitsPerPixel, byte[] image)
        {
            int bytesPerPixel = bitsPerPixel / 8;
            byte[] padding = new byte[(4 - width * bytesPerPixel % 4) % 4];

            stream.Write(Binary.ToBinary("BM"), 0, 2);            
            stream.Write(Binary.IntToBinary((54 + (bitsPerPixel == 8 ? 1024 : 0) + (width * bytesPerPixel + padding.Length) * height)), 0, 4);
            stream.Write(Binary.IntToBinary(0), 0, 4);
            // Pixel data starts right after the 14-byte file header, the 40-byte info header and,
            // at 8 bits, the 1024-byte palette. The info header size is 40.
            stream.Write(Binary.IntToBinary(bitsPerPixel == 8 ? 54 + 1024 : 54), 0, 4);

            stream.Write(Binary.IntToBinary(40), 0, 4);
            stream.Write(Binary.IntToBinary(width), 0, 4);
            stream.Write(Binary.IntToBinary(height), 0, 4);
            stream.Write(Binary.ShortToBinary(1), 0, 2);
            stream.Write(Binary.ShortToBinary((short)(bitsPerPixel)), 0, 2);
            stream.Write(Binary.IntToBinary(0), 0, 4);
            stream.Write(Binary.IntToBinary((width * bytesPerPixel + padding.Length) * height), 0, 4);
            // Horizontal and vertical resolution in pixels per metre; 2835 is about 72 dots per
            // inch.
            stream.Write(Binary.IntToBinary(2835), 0, 4);
            stream.Write(Binary.IntToBinary(2835), 0, 4);

            if(bitsPerPixel == 8)
            {
                stream.Write(Binary.IntToBinary(256), 0, 4);
                stream.Write(Binary.IntToBinary(256), 0, 4);
                
                byte[] palette = new byte[1024];
                byte count = 0;

                for(int i = 0; i < 1024; i += 4)
                {
                    palette[i + 0] = count;
                    palette[i + 1] = count;
                    palette[i + 2] = count;
                    palette[i + 3] = 0;

                    count++;
                }

                stream.Write(palette, 0, palette.Length);
            }
            else
            {
                stream.Write(Binary.IntToBinary(0), 0, 4);
                stream.Write(Binary.IntToBinary(0), 0, 4);
            }

            // Each row is width × bytes per pixel long, padded to 4 bytes. A pixel given as 10, 20,
            // 30 is written as 30, 20, 10, and in 32-bit mode its fourth byte follows unchanged.
            if(bitsPerPixel >= 24)
            {
                for(int j = 0; j < height; ++j)
                {
                    int jw = j * (width * bytesPerPixel);

                    for(int i = 0; i < (width * bytesPerPixel); i += bytesPerPixel)
                    {
                        stream.WriteByte(image[i + 2 + jw]);
                        stream.WriteByte(image[i + 1 + jw]);
                        stream.WriteByte(image[i + 0 + jw]);

                        if(bitsPerPixel == 32)
                        {
                            stream.WriteByte(image[i + 3 + jw]);
                        }
                    }

                    stream.Write(padding, 0, padding.Length);
                }
            }
            else
            {
                for(int j = 0; j < height; ++j)
                {
                    stream.Write(image, j * width * bytesPerPixel, width * bytesPerPixel);
                    stream.Write(padding, 0, padding.Length);
                }
            }
        }
        
        /// <summary>
        /// Returns null when the stream is shorter than 54 bytes. Otherwise it reads exactly the 54
        /// header bytes, one field at a time through a reused buffer, and leaves the stream just
        /// past them.
        /// </summary>
        public static BmpHeader GetHeader(Stream stream)
        {
            if(stream.Length >= 54)
            {
                BmpHeader bmp = new BmpHeader();

                byte[] buffer = new byte[4];

                bmp.Identifier[0] = (char)stream.ReadByte();
                bmp.Identifier[1] = (char)stream.ReadByte();
                stream.Read(buffer, 0, 4);
                bmp.FileSize = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.Reserved = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.BitmapOffset = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.HeaderSize = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.Width = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.Height = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 2);
                bmp.Planes = Binary.BinaryToShort(buffer);
                stream.Read(buffer, 0, 2);
                bmp.BitsPerPixel = Binary.BinaryToShort(buffer);
                stream.Read(buffer, 0, 4);
                bmp.Compression = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.BitmapSize = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.HResolution = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.VResolution = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.Colours = Binary.BinaryToInt(buffer);
                stream.Read(buffer, 0, 4);
                bmp.NumColours = Binary.BinaryToInt(buffer);

                return bmp;
            }

            return null;
        }
    }
}
