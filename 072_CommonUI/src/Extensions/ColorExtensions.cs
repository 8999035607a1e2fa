using System;
using System.Windows.Media;

namespace Common.UI.Extensions
{
    /// <summary>
    /// A colour's hue and saturation in the HSV model.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// The hue in degrees, from 0 up to 360; 0 for a grey.
        /// </summary>
        public static double GetHue(this Color color)
        {
            double r = color.R / 255d, g = color.G / 255d, b = color.B / 255d;
            double max = Math.Max(r, Math.Max(g, b));
            double delta = max - Math.Min(r, Math.Min(g, b));
            if (delta <= 0)
            {
                return 0;
            }

            double hue = max == r ? (g - b) / delta % 6 : max == g ? (b - r) / delta + 2 : (r - g) / delta + 4;
            hue *= 60;
            return hue < 0 ? hue + 360 : hue;
        }

        /// <summary>
        /// The saturation, from 0 to 1; 0 for black.
        /// </summary>
        public static double GetSaturation(this Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));
            return max == 0 ? 0 : (max - min) / (double)max;
        }
    }
}
