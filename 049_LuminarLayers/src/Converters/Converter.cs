/*
 * Picks a CornerRadius for a ComboBoxItem from its position in the parent ComboBox. The last item
 * gets rounded bottom corners, the first gets rounded top corners, and all others stay square.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Luminar.Layers.Converters
{
	public class Converter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var data = value as System.Windows.Controls.ComboBoxItem;
			ComboBox parrent = ItemsControl.ItemsControlFromItemContainer(data) as ComboBox;
			int index = parrent.ItemContainerGenerator.IndexFromContainer(data);

			// The last-item test runs first. So in a one-item list, where index 0 also equals
			// Count - 1, the only item gets bottom rounding and no top rounding.
			if (index == parrent.Items.Count - 1)
			{
				return new CornerRadius(0, 0, 5, 5);
			}
            else if (index == 0)
            {
				return new CornerRadius(5, 5, 0, 0);
			}
            else
            {
				return new CornerRadius(0, 0, 0, 0);
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
