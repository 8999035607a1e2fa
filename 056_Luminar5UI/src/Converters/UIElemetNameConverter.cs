/*
 * Converts an element name to the element. On first use it finds a container under the main window
 * by the name passed as parameter and caches it, then looks up the bound name inside that
 * container; a blank name yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Common.MVVM.Helper;

namespace Luminar5.UI.Converters;

public class UIElemetNameConverter : IValueConverter
{
    private UIElement? _parent;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        _parent ??= UIHelper.FindChild(Application.Current.MainWindow, parameter as string) as UIElement;

        var name = value as string;

        if (_parent is null || string.IsNullOrEmpty(name))
        {
            return null;
        }

        return UIHelper.FindChild(_parent, name);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
