using System.Windows.Media;

namespace Common.UI.Colors
{
    /// <summary>
    /// Reads colours written as text.
    /// </summary>
    public static class ColorsConverter
    {
        /// <summary>
        /// A colour from its hex form, "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        public static Color FromHex(string hex)
        {
            return (Color)ColorConverter.ConvertFromString(hex);
        }
    }
}
