/*
 * Tells a WPF multi-binding whether a presenter shows the last real item of an ItemsControl. The
 * values must be the ItemsControl, the ContentPresenter and the item count, in that order. The
 * presenter's DataContext is compared with the last item that is not an expandable entry, and a
 * count of zero or a wrong first value yields UnsetValue.
 */
using Common.Infrastructure.Logics.Loggers;
using Luminar.Filters.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Luminar.Filters.Converters;

public class LastItemConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values is not null)
        {
            var itemsCount = GetCount(values[2]);
            if (values.Length == 3 && itemsCount > 0)
            {
                var presenter = values[1] as ContentPresenter;
                var dataContext = presenter?.DataContext;
                if (values[0] is ItemsControl itemsControl)
                {
                    return Equals(GetLastItem(itemsControl, itemsCount - 1), dataContext);
                }
            }
        }

        return DependencyProperty.UnsetValue;
    }

    private static int GetCount(object value)
    {
        var count = 0;
        try
        {
            count = System.Convert.ToInt32(value);
        }
        catch (InvalidCastException ex)
        {
            Log.Info(ex.Message);
        }
        return count;
    }

    /// <summary>
    /// Walks back from the given index past ExpandableFilterItemViewModel and
    /// ConditionalEnabledExpandableItemWrapper entries. For items [A, B, expandable] and index 2 it
    /// returns B, and it returns null once index 0 is also skipped.
    /// </summary>
    private static object GetLastItem(ItemsControl itemsControl, int count)
    {
        var item = itemsControl.Items[count];
        if (item is ExpandableFilterItemViewModel or ConditionalEnabledExpandableItemWrapper)
        {
            if (count <= 0)
            {
                return null;
            }
            
            return GetLastItem(itemsControl, count - 1);
        }

        return item;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
