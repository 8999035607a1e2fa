/*
 * Looks up the icon geometry for a bound FilterType in the FilterIcons dictionary set on the
 * converter. A value that is not a FilterType, an unset dictionary or a missing key each give
 * null, so the bound icon stays empty. Conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using Common.Infrastructure.Enums;

using System.Globalization;

namespace Luminar5.UI.Converters
{
    /// <summary>
    /// Convert Filter Type to data to generate icon.
    /// </summary>
    public class FilterTypeToIconDataConverter : IValueConverter
    {
        public FilterIconsDictionary FilterIcons { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GeometryGroup geometryGroup = null;

            if (value is FilterType filterType)
            {
                if (FilterIcons != null)
                {
                    // GetValueOrDefault returns null for a filter type with no entry instead of
                    // throwing.
                    geometryGroup = FilterIcons.GetValueOrDefault(filterType);
                }
            }

            return geometryGroup;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
