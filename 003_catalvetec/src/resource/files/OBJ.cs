/*
 * Reads and writes Wavefront OBJ meshes. Load makes two passes over a seekable stream: the first
 * counts vertex, UV, normal and face lines to size the arrays, and the second parses the values
 * and fan-splits faces into triangle indices, recording groups by their starting index. When faces
 * carry UV or normal indices, every triangle corner becomes its own vertex. Write emits points,
 * UVs and triangles as text, using each point index also as its UV index.
 */
using System;
using System.Linq;
using System.IO;
using ca.talvetec.renderer.shape;
using System.Globalization;

namespace ca.talvetec.resource.files
{
  public static class OBJ
  {
    public static PolygonMesh Load( Stream stream )
    {
      var shape = new PolygonMesh();
      var reader = new StreamReader( stream );

      var vertexCount = 0;
      var uvCount = 0;
      var normalCount = 0;
      var indexCount = 0;

      // The first pass only counts. Each line is classed by its prefix, and the space after the
      // letter keeps 'vt' and 'vn' lines from matching 'v '.
      while( !reader.EndOfStream )
      {
        var line = reader.ReadLine();
        if( line.StartsWith( "v " ) ) vertexCount++;
        else if( line.StartsWith( "vt " ) ) uvCount++;
        else if( line.StartsWith( "vn " ) ) normalCount++;
        else if( line.StartsWith( "f " ) )
        {
          indexCount++;
          var parts = line.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
          // The parts include the 'f' token, so a quad's five parts add one triangle to the first:
          // 'f 1 2 3 4' counts 2 and a pentagon counts 3.
          if( parts.Length >= 5 ) indexCount += parts.Length - 4;
        }
      }

      if( vertexCount > 0 )
      {
        var point = new double[ vertexCount * 3 ];
        // There is at least one UV pair per vertex, so when faces have no texture indices the
        // vertex index can address uv directly. Pairs with no vt line stay 0.
        var uv = new double[ Math.Max( vertexCount, uvCount ) * 2 ];
        var normal = new double[ normalCount * 3 ];

        var index = new int[ indexCount * 3 ];
        int[] textureIndex = null;
        int[] normalIndex = null;

        stream.Position = 0;

        int pi = 0;
        int ui = 0;
        int ni = 0;
        int ii = 0;

        // Setting Position needs a seekable stream. A fresh reader then starts the second pass
        // from the beginning.
        stream.Position = 0;
        reader = new StreamReader( stream );

        while( !reader.EndOfStream )
        {
          var line = reader.ReadLine();

          if( line.StartsWith( "vt " ) ) // UV's
          {
            // These bounds checks stop writing once the arrays sized in the first pass are full.
            if( ui + 1 < uv.Length )
            {
              var parts = line.Split( new string[] { " " }, StringSplitOptions.RemoveEmptyEntries );

              uv[ ui ] = Convert.ToDouble( parts[ 1 ], CultureInfo.InvariantCulture );
              uv[ ui + 1 ] = Convert.ToDouble( parts[ 2 ], CultureInfo.InvariantCulture );
              ui += 2;
            }
          }
          else if( line.StartsWith( "vn " ) ) // Normals
          {
            if( ni + 2 < normal.Length )
            {
              var parts = line.Split( new string[] { " " }, StringSplitOptions.RemoveEmptyEntries );

              normal[ ni ] = Convert.ToDouble( parts[ 1 ], CultureInfo.InvariantCulture );
              normal[ ni + 1 ] = Convert.ToDouble( parts[ 2 ], CultureInfo.InvariantCulture );
              normal[ ni + 2 ] = Convert.ToDouble( parts[ 3 ], CultureInfo.InvariantCulture );
              ni += 3;
            }
          }
          else if( line.StartsWith( "v " ) ) // Vertices
          {
            if( pi + 2 < point.Length )
            {
              var parts = line.Split( new string[] { " " }, StringSplitOptions.RemoveEmptyEntries );

              point[ pi ] = Convert.ToDouble( parts[ 1 ], CultureInfo.InvariantCulture );
              point[ pi + 1 ] = Convert.ToDouble( parts[ 2 ], CultureInfo.InvariantCulture );
              point[ pi + 2 ] = Convert.ToDouble( parts[ 3 ], CultureInfo.InvariantCulture );
              pi += 3;
            }
          }
          else if( line.StartsWith( "f " ) ) // Faces
          {
            var parts = line.Split( new string[] { " " }, StringSplitOptions.RemoveEmptyEntries );

            for( int i = 1; i < parts.Length; i++ )
            {
              // Splitting on '/' gives the vertex, texture and normal fields in that order. Each
              // number is 1-based in the file and is stored 0-based.
              var indices = parts[ i ].Split( '/' );

              // From the fifth corner on, the last four entries are the first corner and the three
              // before this one. They become a triangle of the fan and the start of the next (the
              // first corner and the last two), so the split after the loop ends the face as a quad's.
              if( i >= 5 )
              {
                index[ ii + 1 ] = index[ ii - 1 ];
                index[ ii ] = index[ ii - 2 ];
                index[ ii - 1 ] = index[ ii - 4 ];

                if( textureIndex != null )
                {
                  textureIndex[ii + 1] = textureIndex[ii - 1];
                  textureIndex[ii] = textureIndex[ii - 2];
                  textureIndex[ii - 1] = textureIndex[ii - 4];
                }

                if( normalIndex != null )
                {
                  normalIndex[ii + 1] = normalIndex[ii - 1];
                  normalIndex[ii] = normalIndex[ii - 2];
                  normalIndex[ii - 1] = normalIndex[ii - 4];
                }

                ii += 2;
              }

              if( ii < index.Length )
              {
                index[ ii ] = Convert.ToInt32( indices[ 0 ], CultureInfo.InvariantCulture ) - 1;
                if( indices.Length > 1 )
                {
                  // Texture and normal index arrays are created only while the very first corner
                  // of the file is filled (ii == 0), so the first face decides for the whole mesh.
                  // An empty field, as in '1//3', leaves its array null.
                  if( textureIndex == null && ii == 0 && indices[1].Length > 0 )
                  {
                    textureIndex = new int[index.Length];
                  }

                  if( textureIndex != null )
                  {
                    textureIndex[ ii ] = Convert.ToInt32( indices[ 1 ], CultureInfo.InvariantCulture ) - 1;
                  }

                  if( normalIndex == null && ii == 0 && indices.Length > 2 && indices[2].Length > 0 )
                  {
                    normalIndex = new int[index.Length];
                  }

                  if( normalIndex != null )
                  {
                    normalIndex[ ii ] = Convert.ToInt32( indices[ 2 ], CultureInfo.InvariantCulture ) - 1;
                  }

                }
                ii++;
              }
            }
            // This closes a face of four or more corners. For 'f a b c d' the stored a b c d
            // become a b c c d a, which is triangles (a, b, c) and (c, d, a). The texture and
            // normal arrays get the same moves so their entries stay aligned with index.
            if( parts.Length >= 5 )
            {
              index[ ii ] = index[ ii - 1 ];
              index[ ii - 1 ] = index[ ii - 2 ];
              index[ ii + 1 ] = index[ ii - 4 ];

              if( textureIndex != null )
              {
                textureIndex[ii] = textureIndex[ii-1];
                textureIndex[ii - 1] = textureIndex[ii - 2];
                textureIndex[ii + 1] = textureIndex[ii - 4];
              }

              if( normalIndex != null )
              {
                normalIndex[ii] = normalIndex[ii-1];
                normalIndex[ii - 1] = normalIndex[ii - 2];
                normalIndex[ii + 1] = normalIndex[ii - 4];
              }

              ii += 2;
            }

          }
          else if( line.StartsWith( "g " ) )
          {

            var group = new PolygonGroup();
            group.Name = line.Substring( 2 );
            // StartIndex is the position in the triangle-index list where the group begins. Its
            // Count is filled in after parsing.
            group.StartIndex = ii;

            shape.Group.Add(group);
          }
        }

        // Without per-corner texture or normal indices, the parsed arrays become the mesh as they
        // are. Normal is a zero-filled array with one normal per vertex.
        if( textureIndex == null && normalIndex == null )
        {
          shape.Point = point;
          shape.UV = uv;
          shape.Normal = new double[vertexCount * 3];
          shape.Index = index;
        }
        else
        {
          // Otherwise each entry of index becomes its own vertex, so a position used by six
          // corners is stored six times. Each corner copies its position, its UV and, when
          // present, its normal, and Index becomes 0, 1, 2 and so on.
          shape.Create(indexCount * 3, indexCount * 3);

          pi = 0;
          ui = 0;
          var uvOffset = 0;

          for (int i = 0; i < index.Length; i++)
          {
            ii = index[i] * 3;
            // Without texture indices, the vertex index picks the UV pair, which the uv sizing in
            // the first pass allows.
            uvOffset = ( textureIndex != null ? textureIndex[i] : index[i] ) * 2;

            shape.Point[pi] = point[ii];
            shape.Point[pi+1] = point[ii+1];
            shape.Point[pi+2] = point[ii+2];

            shape.UV[ui] = uv[uvOffset];
            shape.UV[ui + 1] = uv[uvOffset + 1];

            if( normalIndex != null ) Array.Copy( normal, normalIndex[i] * 3, shape.Normal, pi, 3 );

            shape.Index[i] = i;

            pi += 3;
            ui += 2;
          }
        }

        // A group runs until the next group's start, and the last one runs to NumIndices.
        // Consecutive 'g' lines with no faces between them give a count of 0.
        for (int i = 0; i < shape.Group.Count; i++)
        {
          if (i + 1 < shape.Group.Count ) shape.Group[i].Count = shape.Group[i+1].StartIndex - shape.Group[i].StartIndex;
          else shape.Group[i].Count = shape.NumIndices - shape.Group[i].StartIndex;
        }
     
      }

      return shape;
    }

    /// <summary>
    /// Each face is written as 'f i/i j/j k/k', which pairs the nth point with the nth UV pair.
    /// </summary>
    public static string Write( PolygonMesh mesh )
    {
      var writer = new StringWriter();

      writer.WriteLine( "# Talvetec Engine OBJ Export" );
      writer.WriteLine( "# {0} Verts", mesh.NumPoints );
      writer.WriteLine( "# {0} Indices", mesh.NumIndices / 3 );
      writer.WriteLine( "" );

      if( mesh.Point != null )
      {
        var count = mesh.Point.Length;

        // The format '0.######' with the invariant culture writes up to six decimals and a '.'
        // separator: 2 prints as '2' and 0.1234567 as '0.123457'.
        for( int i = 0; i < count; i += 3 ) writer.WriteLine( "v {0} {1} {2}", mesh.Point[ i ].ToString( "0.######", CultureInfo.InvariantCulture ), mesh.Point[ i + 1 ].ToString( "0.######", CultureInfo.InvariantCulture ), mesh.Point[ i + 2 ].ToString( "0.######", CultureInfo.InvariantCulture ) );

        writer.WriteLine( "" );
      }

      if( mesh.UV != null )
      {
        var count = mesh.UV.Length;

        for( int i = 0; i < count; i += 2 ) writer.WriteLine( "vt {0} {1}", mesh.UV[ i ].ToString( "0.######", CultureInfo.InvariantCulture ), mesh.UV[ i + 1 ].ToString( "0.######", CultureInfo.InvariantCulture ) );

        writer.WriteLine( "" );
      }

      if( mesh.Index != null )
      {
        var count = mesh.Index.Length;

        var groupCount = 0;

        for( int i = 0; i < count; i += 3 )
        {
          // A group's 'g' line goes before the first triangle whose start is at or past its
          // StartIndex. At most one group is checked for each triangle.
          if( mesh.Group != null && groupCount < mesh.Group.Count && mesh.Group[ groupCount ].StartIndex <= i )
          {
            writer.WriteLine( "g " + mesh.Group[ groupCount ].Name );
            groupCount++;
          }

          // obj indices are base 1
          writer.WriteLine( "f {0}/{1} {2}/{3} {4}/{5}", mesh.Index[ i ] + 1, mesh.Index[ i ] + 1, mesh.Index[ i + 1 ] + 1, mesh.Index[ i + 1 ] + 1, mesh.Index[ i + 2 ] + 1, mesh.Index[ i + 2 ] + 1 );
        }
      }

      writer.Close();

      return writer.ToString();
    }
  }
}
