/*
 * Computes the Y position for a popup. It finds the linked element and "MainGrid" by name under
 * the main window, translates the element's top-left corner into the grid's space, and subtracts
 * VerticalOffset. Any null value or failed lookup yields 0.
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
    public class VerticalOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PopupInfo info = (PopupInfo)value;

            if (info == null)
                return 0d;

            FrameworkElement fwLinkedUIElement =
                UIHelper.FindChild(Application.Current.MainWindow, info.UIElementName);
            FrameworkElement fwMainView =
                UIHelper.FindChild(Application.Current.MainWindow, "MainGrid");

            if (fwMainView == null || fwLinkedUIElement == null)
                return 0d;

            // Example: the element's corner maps to Y 120 and VerticalOffset is 30, so the result
            // is 90.
            Point curLoc = fwLinkedUIElement.TranslatePoint(new Point(0, 0), fwMainView);

            return curLoc.Y - info.VerticalOffset;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
