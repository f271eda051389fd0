/*
 * Names a rectangle by its X, Y position and its Width, Height size; the default constructor
 * leaves the name null and the numbers zero.
 */
namespace ca.talvetec.resource
{
    public class SpriteFrame
    {
        public string Name;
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
}
