/*
 * Cross-platform color and paging settings: RGBColor holds integer channels that become opaque
 * colors, and PagingOptions supplies the page indicator's color.
 */
namespace Coachmarks.Core
{
    public class PagingOptions
    {
        public RGBColor PagingColor { get; set; }
    }

    public class RGBColor
    {
        public RGBColor(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }
        public int R { get; set; }
        public int G { get; set; }

        public int B { get; set; }
    }
}
