/*
 * Texture whose colour at (u, v) comes from evaluating a ShaderTree, which starts out as a freshly
 * constructed tree.
 */
using ca.talvetec.math;
using ca.talvetec.renderer.shader.software;

namespace ca.talvetec.renderer.texture
{
  public class ShaderTexture : Texture
  {
    public ShaderTree Shader;

    public ShaderTexture()
    {
      Shader = new ShaderTree();
    }

    public override Point GetColour( double u, double v )
    {
      return Shader.GetValue( u, v );
    }
  }
}
