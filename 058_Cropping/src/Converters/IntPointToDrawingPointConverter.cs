using Common.ImageProcessing.Primitives;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Cropping.Converters;

/// <summary>
/// Binds the crop control's points (System.Drawing points) to view models that keep whole-pixel
/// IntPoints: the control's point goes back to the view model as an IntPoint.
/// </summary>
public class IntPointToDrawingPointConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    => value is IntPoint point ? (System.Drawing.Point)point : Binding.DoNothing;

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    => value is System.Drawing.Point point ? (IntPoint)point : Binding.DoNothing;
}
