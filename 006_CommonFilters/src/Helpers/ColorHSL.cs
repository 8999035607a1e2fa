/*
 * Plain value holder for a colour's hue, saturation and lightness.
 */
namespace Common.Filters.Helpers
{
    public struct ColorHSL
    {
        public double Hue;
        public double Saturation;
        public double Lightness;
    }
}
