/*
 * WPF value converter that lowercases a string, turns spaces into underscores and maps the
 * superscript AI mark to "ai". Conversion back always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Luminar5.UI.Converters
{
  public class StringToUnderscoredLowercaseConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var result = string.Empty;
      // Non-string values, null and whitespace-only strings all yield an empty string, while "Sky
      // Enhancer" gives "sky_enhancer".
      var input = value as string;
      if (!string.IsNullOrWhiteSpace(input))
      {
        result = input.ToLowerInvariant().Replace(" ", "_").Replace("ᴬᴵ", "ai");
      }
      return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
