/*
 * Turns a slider value into a flag that is true for a boxed double of zero or more, and false for
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Luminar.Filters.Converters;

public class SliderBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return false;
        }

        return (double)value >= 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
