/*
 * Option holders for element styling: text color, font size in dip and bold flag, plus background
 * fill color with an optional corner radius.
 */
using Coachmarks.Core.UI;
namespace Coachmarks.Core.Abstract
{
    public class TextOptions
    {
        public RGBColor Color { get; set; }
        public int FontSize { get; set; }
        public bool Bolded { get; set; }
    }

    public class BackgroundOptions
    {
        public RGBColor Color { get; set; }
        public int? CornerRadius { get; set; }

    }

}
