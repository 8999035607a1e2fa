/*
 * Returns the "GridLinesGeometryStyle" Style from the GridLines.xaml file under the styles folder
 * for the bound AppIDEnum's project. A null or undefined value returns Binding.DoNothing, so the
 * target keeps its current value. Converting back is not supported.
 */
using Cropping.Enums;
using Cropping.Helpers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Cropping.Converters;

public class AppIDToGridLinesGeometryStyleConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    AppIDEnum appID = default;
    if (value is not null && Enum.IsDefined(typeof(AppIDEnum), value))
    {
      appID = (AppIDEnum)value;
    }
    else
    {
      return Binding.DoNothing;
    }

    return ResourceHelper.GetResource<Style>(ResourceHelper.GetStylesFolder() + ResourceHelper.GetProjectFolder(appID) + "GridLines.xaml", "GridLinesGeometryStyle");
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
