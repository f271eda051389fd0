/*
 * Writes 2 × 2 bitmaps into memory with BMP.Write and checks the raw bytes, the header that
 * GetHeader parses, and that Load returns the pixels as given. In the 24-bit case each colour is
 * stored blue first and each row is padded to a multiple of four bytes. In the 8-bit case a
 * 256-entry palette of 1024 bytes sits between the header and the pixels.
 */
namespace ca.talvetec.tests.io
{
    using System.IO;
    using ca.talvetec.resource.files;
    using Xunit;

    public class BmpTest
    {
        [Fact]
        public void WritesAndReadsA24BitImage()
        {
            // 2 × 2 pixels, red first: red, green / blue, white.
            byte[] image = { 255, 0, 0, 0, 255, 0, 0, 0, 255, 255, 255, 255 };
            // A MemoryStream takes the place of a file, so the written bytes can be inspected
            // directly.
            MemoryStream file = new MemoryStream();
            BMP.Write(file, 2, 2, 24, image);

            byte[] bytes = file.ToArray();
            // Each 6-byte row is padded to 8.
            Assert.Equal(54 + 16, bytes.Length);
            // Pixel data begins right after the 54-byte header, so byte 54 is the first pixel. For
            // the second row, 54 + 8 = 62 skips the first row and its two padding bytes.
            Assert.Equal(new byte[] { 0, 0, 255 }, new byte[] { bytes[54], bytes[55], bytes[56] }); // stored blue first
            Assert.Equal(new byte[] { 255, 0, 0 }, new byte[] { bytes[62], bytes[63], bytes[64] }); // blue starts row 2

            // GetHeader reads a fresh stream over the same bytes, so the sizes it reports are the
            // ones Write put in.
            BMP.BmpHeader header = BMP.GetHeader(new MemoryStream(bytes));
            Assert.Equal(bytes.Length, header.FileSize);
            Assert.Equal(16, header.BitmapSize);
            Assert.Equal(54, header.BitmapOffset);
            Assert.Equal(2, header.Width);
            Assert.Equal(24, header.BitsPerPixel);

            Assert.Equal(image, BMP.Load(new MemoryStream(bytes)));

            // Pixels start at BitmapOffset, here after a 124-byte info header.
            byte[] longer = new byte[bytes.Length + 84];
            // The 54 header bytes stay in place and the 16 pixel bytes move to 138, which is the
            // 14-byte file header plus a 124-byte info header; 54 + 84 = 138.
            System.Array.Copy(bytes, longer, 54);
            System.Array.Copy(bytes, 54, longer, 138, 16);
            // Only the low byte of the pixel offset at position 10 is changed, and the info
            // header's own size field still says 40. Load therefore finds the pixels only by
            // following the offset.
            longer[10] = 138;
            Assert.Equal(image, BMP.Load(new MemoryStream(longer)));
        }

        [Fact]
        public void WritesTheGreyPaletteOfAn8BitImageAndReadsItBack()
        {
            byte[] image = { 0, 64, 128, 255 };
            MemoryStream file = new MemoryStream();
            BMP.Write(file, 2, 2, 8, image);

            byte[] bytes = file.ToArray();
            BMP.BmpHeader header = BMP.GetHeader(new MemoryStream(bytes));
            Assert.Equal(bytes.Length, header.FileSize);
            // An 8-bit row is 2 bytes padded to 4, and two rows make 8.
            Assert.Equal(8, header.BitmapSize);
            Assert.Equal(256, header.NumColours);
            // 256 palette entries × 4 bytes = 1024 bytes lie between the header and the pixels.
            Assert.Equal(54 + 1024, header.BitmapOffset);
            // Entry 200 sits at 54 + 200 × 4 = 854 and holds grey 200 in its three colour bytes
            // and 0 in the fourth.
            Assert.Equal(new byte[] { 200, 200, 200, 0 }, new byte[] { bytes[54 + 800], bytes[55 + 800], bytes[56 + 800], bytes[57 + 800] });
            // Row one is at 1078–1079 and row two at 1082–1083; bytes 1080–1081 are padding.
            Assert.Equal(image, new byte[] { bytes[1078], bytes[1079], bytes[1082], bytes[1083] });
            // Palette indices come back as written, not swapped as if they were colours.
            Assert.Equal(image, BMP.Load(new MemoryStream(bytes)));
        }
    }
}
