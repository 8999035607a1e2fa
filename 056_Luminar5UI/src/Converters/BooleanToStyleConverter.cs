/*
 * Picks one of two styles from a boolean binding value: true gives TrueStyle, false gives
 * FalseStyle, and any non-boolean value, including null, gives null. Only one-way conversion is
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Luminar5.UI.Converters
{
    /// <summary>
    ///  Convert boolean into style.
    /// </summary>
    public class BooleanToStyleConverter : IValueConverter
    {
        public Style TrueStyle { get; set; }
        public Style FalseStyle { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool boolValue = (bool)value;
                // If a style property is left unset, its case yields null.
                return (boolValue == false) ? FalseStyle : TrueStyle;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
