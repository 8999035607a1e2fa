/*
 * Shows a MiplBlendMode value in a WPF binding as its enum name. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MiplWrapper;

namespace Luminar.Layers.Converters
{
    public class BlendModeNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MiplBlendMode blendMode)
            {
                return blendMode.ToString();
            }
            // Any other value, null included, shows as an empty string instead of failing the
            // binding.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
