/*
 * Builds a two-stop linear gradient brush from a color string and a transparency flag supplied by
 * a multi-binding. The first stop is the parsed color. The second stop comes from rotating that
 * color's hue 70 degrees through the private HSV helpers. A fixed pair of colors replaces both
 * stops when the flag is set, and an optional string parameter sets the brush opacity.
 */
namespace Luminar5.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;
    using Common.UI.Extensions;

    [ValueConversion(typeof(string), typeof(LinearGradientBrush))]
    internal class ColorToGradientBrushWithOpacityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Degrees added to the hue of the first color to get the second; the sum can pass 360,
        /// which the conversion back to RGB wraps into range.
        /// </summary>
        private const int HueDelta = 70;

        public bool Inverted { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects this order: values[0] the color string, values[1] a bool; values of other
            // types make the casts throw.
            string colorToConvert = (string)values[0];

            bool isTransparent = (bool)values[1];
            Color firstColor = isTransparent ? (Color)ColorConverter.ConvertFromString("#FFD242") : (Color)ColorConverter.ConvertFromString(colorToConvert);
            Color secondColor = isTransparent ? (Color)ColorConverter.ConvertFromString("#FF6F41") : GetNewColor(firstColor);

            LinearGradientBrush gradientBrush = new LinearGradientBrush();
            GradientStop gradientStop1 = new GradientStop(firstColor, 0.0);
            GradientStop gradientStop2 = new GradientStop(secondColor, 1.0);

            double opacity;
            // Opacity is parsed with the invariant culture, so "0.5" works on any locale;
            // unparsable text or a value outside 0 to 1 leaves the brush at its default opacity of
            // 1.
            if (parameter is string str && double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out opacity))
            {
                if (opacity >= 0.0 && opacity <= 1.0)
                {
                    gradientBrush.Opacity = opacity;
                }
            }

            gradientBrush.GradientStops.Add(gradientStop1);
            gradientBrush.GradientStops.Add(gradientStop2);
            return gradientBrush;
        }

        private static Color GetNewColor(Color originalColor)
        {
            ConvertColorToHsv(originalColor, out double hue, out double saturation, out double value);
            var newColor = ConvertHsvToColor(hue + HueDelta, saturation, value);

            return newColor;
        }
                
        private static void ConvertColorToHsv(Color color, out double hue, out double saturation, out double value)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));

            hue = color.GetHue();
            saturation = color.GetSaturation();
            // Value is the largest channel scaled to 0..1, e.g. R=255, G=128, B=0 gives 1.0.
            value = max / 255d;
        }

        private static Color ConvertHsvToColor(double hue, double saturation, double value)
        {
            // Sector index 0-5 of the color wheel; the modulo wraps rotated hues, e.g. 300+70=370
            // gives floor 6, so sector 0, with fraction f = 370/60 - 6 ≈ 0.17. Every branch below
            // sets alpha to 255, so the derived color is fully opaque.
            int hi = System.Convert.ToByte(Math.Floor(hue / 60)) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);

            value = value * 255;
            byte v = System.Convert.ToByte(value);
            byte p = System.Convert.ToByte(value * (1 - saturation));
            byte q = System.Convert.ToByte(value * (1 - f * saturation));
            byte t = System.Convert.ToByte(value * (1 - (1 - f) * saturation));

            Color resultColor;
            switch (hi)
            {
                case 0: resultColor = Color.FromArgb(255, v, t, p); break;
                case 1: resultColor = Color.FromArgb(255, q, v, p); break;
                case 2: resultColor = Color.FromArgb(255, p, v, t); break;
                case 3: resultColor = Color.FromArgb(255, p, q, v); break;
                case 4: resultColor = Color.FromArgb(255, t, p, v); break;
                default:
                    resultColor = Color.FromArgb(255, v, p, q);break;
            }

            return resultColor;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
