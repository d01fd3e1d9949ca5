/*
 * Small helpers: a null-or-empty test for lists, used to reject empty sequences, and conversion of
 * RGBColor to an opaque System.Drawing color.
 */
using System.Collections.Generic;
using Android.Content;

namespace Coachmarks.Core
{
    public static class Utils
    {
        public static bool IsListNullOrEmpty<T>(this List<T> list)
        {
            if (list == null)
                return true;

            if (list.Count == 0)
                return true;

            return false;
        }
        public static System.Drawing.Color ToDrawingColor(this RGBColor color)
        {
            return System.Drawing.Color.FromArgb(color.R, color.G, color.B);
        }
    }

}
