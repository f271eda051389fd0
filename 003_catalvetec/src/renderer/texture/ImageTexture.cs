using System.Collections.Generic;
using ca.talvetec.math;
using ca.talvetec.resource;

namespace ca.talvetec.renderer.texture
{
  /// <summary>
  /// A texture made of one or more images that are multiplied together, as the rasterizer draws
  /// them. u and v wrap into 0..1 and pick the nearest pixel.
  /// </summary>
  public class ImageTexture : Texture
  {
    private const double InvByte = 1.0 / 255.0;

    public List<Image> Image;

    public ImageTexture()
    {
      Image = new List<Image>();
    }

    public override Point GetColour( double u, double v )
    {
      u = u - System.Math.Floor( u );
      v = v - System.Math.Floor( v );

      Point colour = new Point( 1, 1, 1, 1 );

      for( int i = 0; i < Image.Count; i++ )
      {
        int pixel = Image[ i ].GetPixel( u, v );

        colour *= new Point( ( ( pixel >> 16 ) & 0xff ) * InvByte, ( ( pixel >> 8 ) & 0xff ) * InvByte, ( pixel & 0xff ) * InvByte, ( ( pixel >> 24 ) & 0xff ) * InvByte );
      }

      return colour;
    }
  }
}
