/*
 * Computes the X position for a popup. It finds the linked element and "MainGrid" by name under
 * the main window, maps the element's top-left corner into the grid's coordinates, and subtracts
 * HorizontalOffset. Example: the element's corner maps to X 300 and the offset is 40, so the
 * result is 260.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Common.Infrastructure.Interfaces;
using Common.MVVM.DataModels;
using Common.MVVM.Helper;

namespace Common.BlurPopup.Converters
{
    public class HorizontalOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value passes this cast and is handled below. A value of any other type throws
            // InvalidCastException.
            PopupInfo info = (PopupInfo)value;

            if (info == null)
                return 0d;

             FrameworkElement fwLinkedUIElement = 
                UIHelper.FindChild(Application.Current.MainWindow, info.UIElementName);
             FrameworkElement fwMainView = 
                UIHelper.FindChild(Application.Current.MainWindow, "MainGrid");

            // If either lookup finds nothing, 0 is returned instead of a position.
            if (fwMainView == null || fwLinkedUIElement == null)
                return 0d;

            Point curLoc = fwLinkedUIElement.TranslatePoint(new Point(0, 0), fwMainView);

            return curLoc.X - info.HorizontalOffset;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
