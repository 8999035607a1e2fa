/*
 * Computes one side of a source size scaled uniformly to fit inside an available width and height.
 * The multi-binding supplies them in that order: size, width, height. The Width and Height
 * instances compute the same scale and differ only in which side they return. Missing, empty,
 * non-positive or NaN inputs yield NaN.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Luminar.Instruments.Converters
{
    /// <summary>
    /// Converts available space into a dimension of the source size scaled uniformly to fit.
    /// </summary>
    public class UniformFitConverter : IMultiValueConverter
    {
        private readonly bool _isWidth;

        private UniformFitConverter(bool isWidth)
        {
            _isWidth = isWidth;
        }

        public static IMultiValueConverter Width { get; } = new UniformFitConverter(isWidth: true);

        public static IMultiValueConverter Height { get; } = new UniformFitConverter(isWidth: false);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 3 ||
                !(values[0] is Size source) || source.IsEmpty || source.Width <= 0 || source.Height <= 0 ||
                !(values[1] is double availableWidth) ||
                !(values[2] is double availableHeight) ||
                double.IsNaN(availableWidth) || double.IsNaN(availableHeight))
            {
                return double.NaN;
            }

            // The smaller ratio wins so that both sides fit. For example, a 400x200 source in a
            // 300x300 space gives min(0.75, 1.5) = 0.75, so the width is 300 and the height is
            // 150.
            var scale = Math.Min(availableWidth / source.Width, availableHeight / source.Height);
            return _isWidth ? source.Width * scale : source.Height * scale;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
