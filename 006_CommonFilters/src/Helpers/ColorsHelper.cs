using System;
using System.Windows.Media;

namespace Common.Filters.Helpers
{
    /// <summary>
    /// Colour conversions for the effect controls.
    /// </summary>
    public static class ColorsHelper
    {
        /// <summary>
        /// Converts hue (degrees, taken modulo 360), saturation and lightness (0..1) to an opaque
        /// RGB colour; (h, 0, l) is a grey of lightness l, so (0, 0, 0) is black.
        /// </summary>
        public static Color ConvertHSLtoRGB(double hue, double saturation, double lightness)
        {
            var chroma = (1 - Math.Abs(2 * lightness - 1)) * saturation;
            var sector = (((hue % 360) + 360) % 360) / 60;
            var second = chroma * (1 - Math.Abs(sector % 2 - 1));
            var match = lightness - chroma / 2;

            double red = 0, green = 0, blue = 0;
            switch ((int)sector)
            {
                case 0: red = chroma; green = second; break;
                case 1: red = second; green = chroma; break;
                case 2: green = chroma; blue = second; break;
                case 3: green = second; blue = chroma; break;
                case 4: red = second; blue = chroma; break;
                default: red = chroma; blue = second; break;
            }

            return Color.FromRgb(ToByte(red + match), ToByte(green + match), ToByte(blue + match));
        }

        private static byte ToByte(double component)
        {
            return (byte)Math.Round(Math.Min(1, Math.Max(0, component)) * 255);
        }
    }
}
