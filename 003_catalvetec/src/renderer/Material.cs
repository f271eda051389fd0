/*
 * Surface description for the renderer: weighted ambient, diffuse, specular and emission colours,
 * plus shading settings and an optional texture.
 */
using ca.talvetec.math;

namespace ca.talvetec.renderer
{
  public class Material
  {
    public double Ka;
    public Point Ambient;

    public double Kd;
    public Point Diffuse;

    public double Alpha;

    public double Ks;
    public Point Specular;

    public double Ke;
    public Point Emission;

    public double Shininess;
    public double Reflection;
    public double Refraction;
    public bool CastShadow;
    public double Shadow;
    public Texture Texture;
    public Point TextureScale;

    public Material()
    {
      Ka = 1;
      Ambient = new Point();
      Kd = 1;
      Diffuse = new Point( 0.8, 0.8, 0.8 );
      Alpha = 1;
      Ks = 1;
      Specular = new Point();
      Shininess = 1;
      Reflection = 0;
      Refraction = 0;
      CastShadow = true;
      Shadow = 0;

      TextureScale = new Point( 1, 1, 1, 1 );
    }

    /// <summary>
    /// Returns Diffuse scaled by Kd. With a texture set, it also multiplies by the texture colour
    /// at (u·TextureScale.x, v·TextureScale.y), and the default scale of 1 samples u and v as
    /// given.
    /// </summary>
    public Point GetColour( double u, double v )
    {
      if( Texture != null ) return Diffuse * Kd * Texture.GetColour(u * TextureScale.x,v * TextureScale.y);
      return Diffuse * Kd;
    }
  }
}
