/*
 * Wraps a bound image source in an ImageBrush with a fixed stretch mode and freezes it when
 * possible. Only the shared UniformToFill instance exists, because the constructor is private.
 * Conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Luminar.Instruments.Converters
{
    /// <summary>
    /// Converts an image source into a freezable image brush.
    /// </summary>
    public class ImageSourceToBrushConverter : IValueConverter
    {
        private readonly Stretch _stretch;

        private ImageSourceToBrushConverter(Stretch stretch)
        {
            _stretch = stretch;
        }

        public static IValueConverter UniformToFill { get; } = new ImageSourceToBrushConverter(Stretch.UniformToFill);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not an ImageSource, null included, yields null, so the target gets
            // no brush.
            if (!(value is ImageSource source))
                return null;

            var brush = new ImageBrush(source) { Stretch = _stretch };
            // Freezing makes the brush read-only. CanFreeze guards against brushes that cannot be
            // frozen, where Freeze would throw.
            if (brush.CanFreeze)
                brush.Freeze();

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
