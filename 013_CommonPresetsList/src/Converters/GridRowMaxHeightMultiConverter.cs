/*
 * Computes a height limit by subtracting every further bound value from the first: 500, 120 and 80
 * give 300. No values give positive infinity, and an infinite first value is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.PresetsList.Converters
{
	public class GridRowMaxHeightMultiConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Length < 1)
			{
				return double.PositiveInfinity;
			}

			var result = (double) values[0];

			if ((values.Length == 1) || double.IsInfinity(result))
			{
				return result;
			}

			for (var i = 1; i < values.Length; i++)
			{
				result -= (double) values[i];
			}

			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new [] { value };
		}
	}
}
