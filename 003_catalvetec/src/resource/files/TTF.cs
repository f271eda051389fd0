/*
 * Declares classes shaped like TrueType font tables, plus a loader. Load reads the big-endian
 * offset subtable and table directory from the start of the stream, then seeks to the 'glyf' table
 * and parses the glyph header found there. For a glyph with contours it reads the contour end
 * points, the instruction bytes, the per-point flags with their repeat runs, and the x values
 * those flags describe. Each multi-byte field passes through Binary.SwapEndian before conversion,
 * and the stream is closed at the end.
 */
using System;
using System.IO;
using ca.talvetec.utility;

namespace ca.talvetec.resource.files
{
  public static class TTF
  {
    /// <summary>
    /// Twelve bytes at the start of the file, read in field order: a 4-byte scaler type and then
    /// four 2-byte values. NumTables sets how many directory entries follow.
    /// </summary>
    public class OffsetSubtable
    {
      public UInt32 ScalerType;
      public UInt16 NumTables;
      public UInt16 SearchRange;
      public UInt16 EntrySelector;
      public UInt16 RangeShift;

      public OffsetSubtable()
      {
      }
    }

    /// <summary>
    /// One 16-byte directory entry. Tag holds the four tag characters as one big-endian number, and
    /// Offset counts from the start of the file, which is why Load seeks with SeekOrigin.Begin.
    /// </summary>
    public class TableDirectory
    {
      public UInt32 Tag;
      public UInt32 CheckSum;
      public UInt32 Offset;
      public UInt32 Length;

      public TableDirectory()
      {
      }
    }

    /// <summary>
    /// Header fields in on-disk width and order, including the first and last accent glyph indices.
    /// </summary>
    public class ACNT
    {
      public UInt32 Version;
      public UInt16 FirstAccentGlyphIndex;
      public UInt16 LastAccentGlyphIndex;
      public UInt32 DescriptionOffset;
      public UInt32 ExtensionOffset;
      public UInt32 SecondaryOffset;

      public ACNT()
      {
      }
    }

    public class AVAR
    {
      public AVAR()
      {
      }
    }

    public class BDAT
    {
      public BDAT()
      {
      }
    }

    public class BHED
    {
      public BHED()
      {
      }
    }

    public class BLOC
    {
      public BLOC()
      {
      }
    }

    public class BSLN
    {
      public BSLN()
      {
      }
    }

    public class CMAP
    {
      public CMAP()
      {
      }
    }

    public class CVAR
    {
      public CVAR()
      {
      }
    }

    public class CVT
    {
      public CVT()
      {
      }
    }

    public class EBSC
    {
      public EBSC()
      {
      }
    }

    public class FDSC
    {
      public FDSC()
      {
      }
    }

    public class FEAT
    {
      public FEAT()
      {
      }
    }

    public class FMTX
    {
      public FMTX()
      {
      }
    }

    public class FPGM
    {
      public FPGM()
      {
      }
    }

    public class FVAR
    {
      public FVAR()
      {
      }
    }

    public class GASP
    {
      public GASP()
      {
      }
    }

    /// <summary>
    /// The 10-byte header that begins a glyph: the contour count and the bounding box. A positive
    /// count marks a simple glyph, which Load parses. A count of zero or below skips the glyph
    /// body.
    /// </summary>
    public class GLYF
    {
      public Int16 NumberOfContours;
      public Int16 XMin;
      public Int16 YMin;
      public Int16 XMax;
      public Int16 YMax;
      public Glyph Glyph;

      public GLYF()
      {
      }
    }

    public class Glyph
    {
      public Glyph()
      {
      }
    }

    /// <summary>
    /// Points of one contour as parallel arrays indexed by point: the flags and the x and y values.
    /// </summary>
    public class Contour
    {
      public byte[] Flags;
      public Int16[] XCoordinates;
      public Int16[] YCoordinates;
      public UInt16 NumPoint;

      public Contour( UInt16 numPoint )
      {
        NumPoint = numPoint;

        // With zero points the arrays stay null. The loops in Load are bounded by NumPoint and
        // never touch them.
        if( numPoint > 0 )
        {
          Flags = new byte[numPoint];
          XCoordinates = new Int16[numPoint];
          YCoordinates = new Int16[numPoint];
        }
      }
    }

    /// <summary>
    /// EndPtsOfContours holds each contour's last point index counted across the whole glyph, so
    /// its last entry plus one is the glyph's point count.
    /// </summary>
    public class SimpleGlyph : Glyph
    {
      public UInt16[] EndPtsOfContours;
      public UInt16 InstructionLength;
      public byte[] Instructions;
      public Contour[] Contour;

      public SimpleGlyph()
      {
      }
    }

    public class CompoundGlyph : Glyph
    {
      public CompoundGlyph()
      {
      }
    }

    public class GVAR
    {
      public GVAR()
      {
      }
    }

    public class GDMX
    {
      public GDMX()
      {
      }
    }

    /// <summary>
    /// Fields of the head table in file order and width. Created and Modified are 64-bit values.
    /// </summary>
    public class HEAD
    {
      public Int32 Version;
      public Int32 FontRevision;
      public UInt32 CheckSumAdjustment;
      public UInt32 MagicNumber;
      public UInt16 Flags;
      public UInt16 UnitsPerEm;
      public Int64 Created;
      public Int64 Modified;
      public Int16 XMin;
      public Int16 YMin;
      public Int16 XMax;
      public Int16 YMax;
      public UInt16 MacStyle;
      public UInt16 LowestRecPPEM;
      public Int16 FontDirectionHint;
      public Int16 IndexToLocFormat;
      public Int16 GlyphDataFormat;

      public HEAD()
      {
      }
    }

    public class HHEA
    {
      public HHEA()
      {
      }
    }

    public class HMTX
    {
      public HMTX()
      {
      }
    }

    public class HSTY
    {
      public HSTY()
      {
      }
    }

    public class JUST
    {
      public JUST()
      {
      }
    }

    public class KERN
    {
      public KERN()
      {
      }
    }

    public class LCAR
    {
      public LCAR()
      {
      }
    }

    public class LOCA
    {
      public LOCA()
      {
      }
    }

    public class MAXP
    {
      public MAXP()
      {
      }
    }

    public class MORT
    {
      public MORT()
      {
      }
    }

    public class MORX
    {
      public MORX()
      {
      }
    }

    public class NAME
    {
      public NAME()
      {
      }
    }

    public class OPBD
    {
      public OPBD()
      {
      }
    }

    public class OS2
    {
      public OS2()
      {
      }
    }

    public class POST
    {
      public POST()
      {
      }
    }

    public class PREP
    {
      public PREP()
      {
      }
    }

    public class PROP
    {
      public PROP()
      {
      }
    }

    public class TRAK
    {
      public TRAK()
      {
      }
    }

    public class VHEA
    {
      public VHEA()
      {
      }
    }

    public class VMTX
    {
      public VMTX()
      {
      }
    }

    public class ZAPF
    {
      public ZAPF()
      {
      }
    }

    /// <summary>
    /// Expects the font at the start of a seekable stream, and closes the stream before returning.
    /// </summary>
    public static void Load(Stream stream)
    {
      var shortBuffer = new byte[ 2 ];
      var intBuffer = new byte[ 4 ];

      var subTable = new OffsetSubtable();
      // The directory entries follow these 12 bytes directly, so the reads must keep this order
      // and width.
      stream.Read( intBuffer, 0, 4 );
      subTable.ScalerType = Binary.BinaryToUInt( Binary.SwapEndian( intBuffer ) );
      stream.Read( shortBuffer, 0, 2 );
      subTable.NumTables = Binary.BinaryToUShort( Binary.SwapEndian( shortBuffer ) );
      stream.Read( shortBuffer, 0, 2 );
      subTable.SearchRange = Binary.BinaryToUShort( Binary.SwapEndian( shortBuffer ) );
      stream.Read( shortBuffer, 0, 2 );
      subTable.EntrySelector = Binary.BinaryToUShort( Binary.SwapEndian( shortBuffer ) );
      stream.Read( shortBuffer, 0, 2 );
      subTable.RangeShift = Binary.BinaryToUShort( Binary.SwapEndian( shortBuffer ) );

      // NumTables is an unsigned 16-bit value, so at most 65535 entries are allocated. A value of
      // zero leaves both loops below empty.
      var tables = new TableDirectory[ subTable.NumTables ];

      for( int i = 0; i < subTable.NumTables; i++ )
      {
        tables[i] = new TableDirectory();
        stream.Read( intBuffer, 0, 4 );
        tables[i].Tag = Binary.BinaryToUInt( Binary.SwapEndian( intBuffer ) );
        stream.Read( intBuffer, 0, 4 );
        tables[i].CheckSum = Binary.BinaryToUInt( Binary.SwapEndian( intBuffer ) );
        stream.Read( intBuffer, 0, 4 );
        tables[i].Offset = Binary.BinaryToUInt( Binary.SwapEndian( intBuffer ) );
        stream.Read( intBuffer, 0, 4 );
        tables[i].Length = Binary.BinaryToUInt( Binary.SwapEndian( intBuffer ) );
      }

      for (int i = 0; i < tables.Length; i++)
      {
        var item = tables[ i ];


        // Only the glyf tag is handled. Entries with any other tag are passed over without
        // reading.
        switch( item.Tag )
        {
          case 1735162214u: // 'glyf'
            // Reading starts at the table's first byte, which the reads that follow treat as one
            // glyph header.
            stream.Seek( item.Offset, SeekOrigin.Begin );

            var glyph = new GLYF();
            stream.Read( shortBuffer, 0, 2 );
            glyph.NumberOfContours = Binary.BinaryToShort( Binary.SwapEndian( shortBuffer ) );
            stream.Read( shortBuffer, 0, 2 );
            glyph.XMin = Binary.BinaryToShort( Binary.SwapEndian( shortBuffer ) );
            stream.Read( shortBuffer, 0, 2 );
            glyph.YMin = Binary.BinaryToShort( Binary.SwapEndian( shortBuffer ) );
            stream.Read( shortBuffer, 0, 2 );
            glyph.XMax = Binary.BinaryToShort( Binary.SwapEndian( shortBuffer ) );
            stream.Read( shortBuffer, 0, 2 );
            glyph.YMax = Binary.BinaryToShort( Binary.SwapEndian( shortBuffer ) );

            if( glyph.NumberOfContours > 0 )
            {
              var simpleGlyph = new SimpleGlyph();

              simpleGlyph.EndPtsOfContours = new UInt16[ glyph.NumberOfContours ];
              for( int j = 0; j < glyph.NumberOfContours; j++ )
              {
                stream.Read( shortBuffer, 0, 2 );
                simpleGlyph.EndPtsOfContours[j] = Binary.BinaryToUShort( Binary.SwapEndian( shortBuffer ) );
              }

              stream.Read( shortBuffer, 0, 2 );
              simpleGlyph.InstructionLength = Binary.BinaryToUShort( Binary.SwapEndian( shortBuffer ) );
              // An instruction length of 0 leaves Instructions null.
              if( simpleGlyph.InstructionLength > 0 )
              {
                simpleGlyph.Instructions = new byte[simpleGlyph.InstructionLength];
                var j = 0;
                while( j < simpleGlyph.InstructionLength )
                {
                  simpleGlyph.Instructions[j] = (byte)stream.ReadByte();
                  j++;
                }
              }

              if( glyph.NumberOfContours > 0 )
              {
                simpleGlyph.Contour = new Contour[glyph.NumberOfContours];
                // A run of repeated flags may go on into the next contour.
                byte flag = 0;
                var repeat = 0;

                for( int j = 0; j < glyph.NumberOfContours; j++ )
                {
                  // Point counts per contour come from the end-point list: ends {3, 7} give 3 + 1
                  // = 4 points for the first contour and 7 − 3 = 4 for the second.
                  var numPoint = simpleGlyph.EndPtsOfContours[j];
                  if( j > 0 ) numPoint -= simpleGlyph.EndPtsOfContours[j-1];
                  else numPoint++;

                  var contour = new Contour(numPoint);

                  if( contour.NumPoint > 0 )
                  {
                    for( int k = 0; k < contour.NumPoint; k++ )
                    {
                      // A flag byte with bit 0x08 set is followed by a count of further points
                      // that reuse it. A flag followed by the count 2 fills three points from two
                      // bytes, and a run can continue into the next contour.
                      if( repeat > 0 ) repeat--;
                      else
                      {
                        flag = (byte)stream.ReadByte();
                        if( ( flag & 0x08 ) != 0 ) repeat = stream.ReadByte();
                      }

                      contour.Flags[k] = flag;
                    }
                  }

                  simpleGlyph.Contour[j] = contour;
                }

                // All x values follow all flags in the file, so this pass starts only after the
                // flags of every contour have been read.
                for( int j = 0; j < glyph.NumberOfContours; j++ )
                {
                  for( int k = 0; k < simpleGlyph.Contour[j].NumPoint; k++ )
                  {
                    // Bit 0x02 means one unsigned byte, taken as positive when 0x10 is set and
                    // negated otherwise. With both bits clear, a signed 16-bit value is read. Bit
                    // 0x10 alone reads nothing and leaves 0. Values are kept as read, each
                    // relative to the previous point as the format stores them.
                    if( ( simpleGlyph.Contour[j].Flags[k] & 0x02 ) != 0 ) simpleGlyph.Contour[j].XCoordinates[k] = (Int16)( ( simpleGlyph.Contour[j].Flags[k] & 0x10 ) != 0 ? stream.ReadByte() : -stream.ReadByte() );
                    else if( ( simpleGlyph.Contour[j].Flags[k] & 0x10 ) == 0 )
                    {
                      stream.Read(shortBuffer, 0, 2);
                      simpleGlyph.Contour[j].XCoordinates[k] = Binary.BinaryToShort(Binary.SwapEndian(shortBuffer));
                    }
                  }
                }
              }
            }

            break;
        }
      }

      // The caller's stream is closed here, so it cannot be read again afterwards.
      stream.Close();
    }
  }
}
