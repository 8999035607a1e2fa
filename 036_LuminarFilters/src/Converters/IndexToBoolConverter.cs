/*
 * Converts an integer index to true only when it equals the integer parsed from the converter
 * parameter, and converts true back to that integer; a non-int value or an unparsable parameter
 * gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Luminar.Filters.Converters
{
    public class IndexToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;

            if (!int.TryParse(parameter.ToString(), out int targetIndex))
                return false;

            if (value is int intValue)
            {
                return intValue == targetIndex;

            }
            return false;
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // False or null gives Binding.DoNothing, so unchecking one toggle leaves the source
            // index unchanged.
            if (!(value is bool boolValue && boolValue == true &&
                parameter != null &&
                int.TryParse(parameter.ToString(), out int index)))
                return Binding.DoNothing;

            return index;
        }
    }
}
