using System;
using System.Globalization;
using System.Windows.Data;

namespace Luminar5.UI.Converters
{
    /// <summary>
    /// Between a filter control's value (a double, as its effect stores it) and what a plain control
    /// shows or sends: a choice's place in its list (an item's AlternationIndex) is the value that
    /// picks it, a box is ticked for any value but 0 and sends 1 or 0.
    /// </summary>
    public class EffectValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case int index:
                    return (double)index;
                case bool isChecked:
                    return isChecked ? 1.0 : 0.0;
                case double effectValue:
                    return effectValue != 0;
                default:
                    return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
