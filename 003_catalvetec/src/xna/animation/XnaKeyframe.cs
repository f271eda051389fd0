/*
 * Ties a keyframe to the UI element or model it animates, and names the property it drives:
 * position, size, rotation or alpha.
 */
using ca.talvetec.animation;
using ca.talvetec.xna.ui;

namespace ca.talvetec.xna.animation
{
  public class XnaKeyframe
  {
    public enum TargetProperty
    {
      None,
      Position,
      Size,
      Rotation,
      Alpha
    }

    public UIElement Element;
    public XnaModel Model;
    public TargetProperty Property;

    public XnaKeyframe()
    {
    }
  }
}
