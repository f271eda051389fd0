/*
 * Reads and writes RIFF WAVE audio. Load and GetHeader walk the same layout: the 'RIFF' id and
 * size, the 'WAVE' tag, then chunks that each start with a four-byte id and a four-byte length,
 * using Seek to skip any chunk they do not want. Load returns the bytes of the first data chunk
 * and GetHeader the first fmt chunk. Both return null when the tags do not match or the chunk is
 * absent. Both close the stream they are given, so reading the header and the samples takes two
 * streams. Write emits a 44-byte PCM header followed by the samples.
 */
using System;
using System.IO;
using ca.talvetec.utility;

namespace ca.talvetec.resource.files
{
    public static class WAV
    {
        class WaveChunk
        {
            public char[] ID = new char[4];
            public int Length;

            public WaveChunk()
            {
            }
        }

        public class WaveFormat
        {
            /// <summary>
            /// Holds the 16-byte fmt body in file order; Format starts at 1, the PCM code that
            /// Write always emits.
            /// </summary>
            public short Format = 1;
            public short NumChannel;
            public int SamplesPerSecond;
            public int AvgBytesPerSecond;
            public short BlockAlign;
            public short BitsPerSample;

            public WaveFormat()
            { 
            }
        }

        public static byte[] Load(Stream stream)
        {
            byte[] ID = new byte[4];
            byte[] intBuffer = new byte[4];
            byte[] buffer = null;

            // read RIFF
            stream.Read(ID, 0, ID.Length);
            stream.Read(intBuffer, 0, intBuffer.Length);
            if (Binary.BinaryToString(ID) == "RIFF")
            {
                // read WAVE
                stream.Read(ID, 0, ID.Length);
                if (Binary.BinaryToString(ID) == "WAVE")
                {
                    // The walk needs a seekable stream with a known Length. It stops at the end of
                    // the stream if no data chunk turns up.
                    while (stream.Position < stream.Length)
                    {
                        stream.Read(ID, 0, ID.Length);
                        stream.Read(intBuffer, 0, intBuffer.Length);
                        
                        if (Binary.BinaryToString(ID) == "fmt ")
                        {
                            // The format block is not needed for the samples, so its length is
                            // skipped.
                            stream.Seek(Binary.BinaryToInt(intBuffer), SeekOrigin.Current);
                        }
                        else if (Binary.BinaryToString(ID) == "data")
                        {
                            int size = Binary.BinaryToInt(intBuffer);
                            // The declared size is used only if it fits. A negative length, or one
                            // past the end, is cut to the bytes remaining: a header claiming 1000
                            // bytes with 600 left yields a 600-byte buffer.
                            long remaining = Math.Max(0L, stream.Length - stream.Position);
                            if (size < 0 || size > remaining)
                                size = (int)Math.Min(remaining, int.MaxValue);
                            buffer = new byte[size];
                            stream.Read(buffer, 0, buffer.Length);
                            // Only the first data chunk is read; anything after it is ignored.
                            break;
                        }
                        else
                        {
                            stream.Seek(Binary.BinaryToInt(intBuffer), SeekOrigin.Current);
                        }
                    }
                }
            }
            stream.Close();
            return buffer;
        }

        public static void Write(Stream stream, short numChannel, int samplesPerSecond, short bitsPerSample, int size, byte[] data)
        {
            // 1 RIFF fmt_type chunk_size[long] 'WAVE' 'fmt' pcm_format[word] num_channels[word] samples_per_sec[long] Avg_bytes_per_sec[long] block_align[word] bits_per_sample[word] 'data' data_chunk_size[long] pcm_data
            stream.Write(Binary.ToBinary("RIFF"),0,4);
            // The RIFF size counts everything after this field: 'WAVE' (4), the fmt header (8),
            // the fmt body (16), the data header (8) and the samples. 1000 sample bytes give 1036.
            stream.Write(Binary.IntToBinary(size + 4 + 8 + 16 + 8),0,4);
            stream.Write(Binary.ToBinary("WAVE"), 0, 4);

            // Bytes per sample frame: 2 channels at 16 bits give 2 * 2 = 4, and at 44100 Hz the
            // byte rate is 176400. The integer division drops any bits beyond a whole byte.
            short blockAlign = (short)(numChannel * (bitsPerSample / 8));
            int avgBytesPerSec = samplesPerSecond * blockAlign;

            stream.Write(Binary.ToBinary("fmt "), 0, 4);
            stream.Write(Binary.IntToBinary(16), 0, 4);
            stream.Write(Binary.ShortToBinary(1), 0, 2);
            stream.Write(Binary.ShortToBinary(numChannel), 0, 2);
            stream.Write(Binary.IntToBinary(samplesPerSecond), 0, 4);
            stream.Write(Binary.IntToBinary(avgBytesPerSec), 0, 4);
            stream.Write(Binary.ShortToBinary(blockAlign), 0, 2);
            stream.Write(Binary.ShortToBinary(bitsPerSample), 0, 2);

            stream.Write(Binary.ToBinary("data"), 0, 4);
            stream.Write(Binary.IntToBinary(size), 0, 4);
            // Exactly size bytes are copied from data, and the stream is left open for the caller.
            stream.Write(data, 0, size);
        }

        public static WaveFormat GetHeader(Stream stream)
        {
            byte[] ID = new byte[4];
            byte[] intBuffer = new byte[4];
            byte[] shortBuffer = new byte[4];

            // read RIFF
            stream.Read(ID, 0, ID.Length);
            stream.Read(intBuffer, 0, intBuffer.Length);
            if (Binary.BinaryToString(ID) == "RIFF")
            {
                // read WAVE
                stream.Read(ID, 0, ID.Length);
                if (Binary.BinaryToString(ID) == "WAVE")
                {
                    while (stream.Position < stream.Length)
                    {
                        stream.Read(ID, 0, ID.Length);
                        stream.Read(intBuffer, 0, intBuffer.Length);
                        
                        if (Binary.BinaryToString(ID) == "fmt ")
                        {
                            WaveFormat wf = new WaveFormat();

                            // Six fields are read in file order, covering the first 16 bytes of
                            // the fmt body; any bytes past those are not read.
                            stream.Read(shortBuffer, 0, 2);
                            wf.Format = Binary.BinaryToShort(shortBuffer);
                            stream.Read(shortBuffer, 0, 2);
                            wf.NumChannel = Binary.BinaryToShort(shortBuffer);
                            stream.Read(intBuffer, 0, 4);
                            wf.SamplesPerSecond = Binary.BinaryToInt(intBuffer);
                            stream.Read(intBuffer, 0, 4);
                            wf.AvgBytesPerSecond = Binary.BinaryToInt(intBuffer);
                            stream.Read(shortBuffer, 0, 2);
                            wf.BlockAlign = Binary.BinaryToShort(shortBuffer);
                            stream.Read(shortBuffer, 0, 2);
                            wf.BitsPerSample = Binary.BinaryToShort(shortBuffer);

                            stream.Close();
                            return wf;
                        }
                        else
                            stream.Seek(Binary.BinaryToInt(intBuffer), SeekOrigin.Current);
                    }
                }
            }
            stream.Close();
            return null;
        }
    }
}
