/*
 * Turns a boxed Point into a Thickness. X goes to both the left and right margins, and Y becomes a
 * negative top and a positive bottom margin. Example: (5, 3) gives (5, -3, 5, 3).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Common.BlurPopup.Converters
{
    public class StartPointToMarginConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Point pt = (Point)value;

            return new Thickness(pt.X, -pt.Y, pt.X, pt.Y);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
