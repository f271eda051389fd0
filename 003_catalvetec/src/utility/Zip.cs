/*
 * Walks a zip stream from its first byte, recording each local file header in FileList and seeking
 * past that entry's data. Open must come first: it keeps the stream that GetStream rewinds and
 * passes to Application.GetResourceStream and that Close closes. The scan stops at the first
 * signature that is neither a local header nor a data descriptor, and any exception ends it
 * quietly, keeping the entries read so far.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Resources;

namespace ca.talvetec.utility
{
    public class Zip
    {
        /// <summary>
        /// Set by Open and used by GetStream and Close; a later Open closes it first.
        /// </summary>
        private Stream mStream;

		public List<ZipFileHeader> FileList { get; protected set; }

        public Zip()
        {
            FileList = new List<ZipFileHeader>();
        }

        public void Open(Stream stream)
        {
            if (mStream != null) Close();
            mStream = stream;
            FileList.Clear();
            byte[] s = new byte[2];
            byte[] l = new byte[4];
            try
            {
                // Needs a seekable stream, since Position and Length are read on each pass.
                while (stream.Position < stream.Length)
                {
                    stream.Read(l, 0, l.Length);
                    uint sig = BitConverter.ToUInt32(l, 0);
                    if (sig == 0x08074B50)
                    {
                        // The data descriptor after an entry's data: crc, compressed and uncompressed size.
                        stream.Seek(12, SeekOrigin.Current);
                        continue;
                    }
                    // Any other signature, such as the central directory after the last entry,
                    // ends the scan.
                    if (sig != 0x04034B50)
                    {
                        break;
                    }
                    ZipFileHeader header = new ZipFileHeader();
                    header.Signature = sig;
                    // The fields are read in local-header order: two-byte fields through s and
                    // four-byte fields through l.
                    stream.Read(s, 0, s.Length);
                    header.Version = BitConverter.ToInt16(s, 0);
                    stream.Read(s, 0, s.Length);
                    header.GenBitFlag = BitConverter.ToInt16(s, 0);
                    stream.Read(s, 0, s.Length);
                    header.CompressionMethod = BitConverter.ToInt16(s, 0);
                    stream.Read(s, 0, s.Length);
                    header.ModFileTime = BitConverter.ToInt16(s, 0);
                    stream.Read(s, 0, s.Length);
                    header.ModFileDate = BitConverter.ToInt16(s, 0);
                    stream.Read(l, 0, l.Length);
                    header.Crc = BitConverter.ToUInt32(l, 0);
                    stream.Read(l, 0, l.Length);
                    header.CompressedSize = BitConverter.ToInt32(l, 0);
                    stream.Read(l, 0, l.Length);
                    header.UncompressedSize = BitConverter.ToInt32(l, 0);
                    stream.Read(s, 0, s.Length);
                    header.FilenameLength = BitConverter.ToInt16(s, 0);
                    stream.Read(s, 0, s.Length);
                    header.ExtraFieldLength = BitConverter.ToInt16(s, 0);
                    // Both strings are decoded as UTF-8, and one whose length is zero stays null.
                    byte[] field;
                    if (header.FilenameLength > 0)
                    {
                        field = new byte[header.FilenameLength];
                        stream.Read(field, 0, header.FilenameLength);
                        header.Filename = Encoding.UTF8.GetString(field, 0, field.Length);
                    }
                    if (header.ExtraFieldLength > 0)
                    {
                        field = new byte[header.ExtraFieldLength];
                        stream.Read(field, 0, header.ExtraFieldLength);
                        header.Extrafield = Encoding.UTF8.GetString(field, 0, field.Length);
                    }
                    // With bit 3 set, the header can carry zero sizes, and a seek by zero would
                    // stop at the start of the data.
                    if ((header.GenBitFlag & 8) != 0 && header.CompressedSize == 0)
                    {
                        // The sizes are only in the descriptor after the data: the first one whose
                        // compressed size is its distance from the data's start.
                        long start = stream.Position;
                        // Moves one byte at a time, and p + 16 keeps the whole descriptor
                        // (signature, crc and both sizes) inside the stream. For example, 100 data
                        // bytes starting at 50 give a descriptor at 150 whose compressed size,
                        // 100, equals p - start.
                        for (long p = start; p + 16 <= stream.Length; p++)
                        {
                            stream.Position = p;
                            stream.Read(l, 0, l.Length);
                            if (BitConverter.ToUInt32(l, 0) != 0x08074B50) continue;
                            stream.Read(l, 0, l.Length);
                            uint crc = BitConverter.ToUInt32(l, 0);
                            stream.Read(l, 0, l.Length);
                            // Checking the size against the distance passes over signature bytes
                            // that happen to occur inside the data. If nothing matches,
                            // CompressedSize stays zero.
                            if (BitConverter.ToInt32(l, 0) != p - start) continue;
                            header.Crc = crc;
                            header.CompressedSize = (int)(p - start);
                            stream.Read(l, 0, l.Length);
                            header.UncompressedSize = BitConverter.ToInt32(l, 0);
                            break;
                        }
                        // Returns to the start of the data so that the seek below skips exactly
                        // the data, which leaves the descriptor to the check at the top of the
                        // loop.
                        stream.Position = start;
                    }
                    FileList.Add(header);
                    stream.Seek(header.CompressedSize, SeekOrigin.Current);
                }
            }
            catch { }
        }
        public void Close()
        {
            if (mStream != null) mStream.Close();
        }
        /// <summary>
        /// Rewinds because Open leaves the position at the end of its scan. Returns null if no
        /// stream was opened or no resource stream comes back for the name.
        /// </summary>
        public Stream GetStream(string file)
        {
            if (mStream != null)
            {
                mStream.Seek(0, SeekOrigin.Begin);
                StreamResourceInfo stream = Application.GetResourceStream(new StreamResourceInfo(mStream, null), new Uri(file, UriKind.RelativeOrAbsolute));
                if (stream != null) return stream.Stream;
            }
            return null;
        }
    }

    /// <summary>
    /// One record per local entry, filled by Open.
    /// </summary>
    public class ZipFileHeader
    {
        public uint Signature;
        public short Version;
        public short GenBitFlag;
        public short CompressionMethod;
        public short ModFileTime;
        public short ModFileDate;
        public uint Crc;
        public Int32 CompressedSize;
        public Int32 UncompressedSize;
        public Int16 FilenameLength;
        public Int16 ExtraFieldLength;
        public Int16 CommentLength;
        public string Filename;
        public string Extrafield;
        public string Comment;
        public int CompressionPos;
    }
}
