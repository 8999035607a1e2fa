/*
 * Returns half the bound double minus an optional numeric converter parameter: 400 with "20" gives
 * 180. A missing or unparsable parameter counts as 0. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.PresetsList.Converters
{
	public class PopupHorizontalOffsetConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var param = 0.0;
			Double.TryParse((string)parameter, out param);

			return (double)value / 2 - param;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
