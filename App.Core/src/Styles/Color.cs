namespace App.Core.Styles
{
    /// <summary>
    /// An opaque RGB colour, each part 0 to 255.
    /// </summary>
    public class Color
    {
        public int R { get; private set; }
        public int G { get; private set; }
        public int B { get; private set; }

        public Color(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }
    }
}
