using System.Collections.Generic;
using System.Windows.Media;
using Common.Infrastructure.Enums;

namespace Luminar5.UI.Converters
{
    /// <summary>
    /// Icon geometry for each filter type.
    /// </summary>
    public class FilterIconsDictionary : Dictionary<FilterType, GeometryGroup>
    {
    }
}
