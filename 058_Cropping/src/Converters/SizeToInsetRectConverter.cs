using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Cropping.Converters;

/// <summary>
/// Преобразует фактический размер элемента в прямоугольник его геометрии
/// с заданным одинаковым внутренним отступом.
/// </summary>
public class SizeToInsetRectConverter : IValueConverter
{
  /// <summary>
  /// Внутренний отступ геометрии от краёв элемента, в тех же единицах,
  /// что и значения размера (независимых единицах WPF).
  /// </summary>
  public double Inset { get; set; } = 1;

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // A non-Size value or an empty Size gives Rect.Empty.
    if (value is not Size size || size.IsEmpty)
      return Rect.Empty;

    // Insets both edges and clamps at zero; with Inset 1, a 1x1 size gives a zero-size rect at
    // (1,1).
    var width = Math.Max(0, size.Width - 2 * Inset);
    var height = Math.Max(0, size.Height - 2 * Inset);

    return new Rect(Inset, Inset, width, height);
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    => throw new NotSupportedException();
}
