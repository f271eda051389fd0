namespace ca.talvetec.view.controls
{
  using System.Collections.Generic;

  public class SpriteFrame
  {
    /// <summary>
    /// name of the sprite frame
    /// </summary>
    public string Name;

    /// <summary>
    /// area within the submitted texture
    /// </summary>
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public SpriteFrame()
    {
      Name = null;
    }

    public SpriteFrame(string name, int x, int y, int width, int height)
    {
      Name = name;

      X = x;
      Y = y;
      Width = width;
      Height = height;
    }
  }

  public class SpriteAnimation
  {
    /// <summary>
    /// name of the sprite animation
    /// </summary>
    public string Name;

    public List<int> Frame;

    public int FrameRate;

    public bool Loop;
  
    public SpriteAnimation()
    {
      Frame = new List<int>();
      FrameRate = 30;
      Loop = true;
    }
  }
}
