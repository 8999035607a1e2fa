/*
 * Names a dictionary type mapping each FilterType to one GeometryGroup, with no added behavior.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Infrastructure.Enums;

namespace Luminar5.UI.Converters
{
  public class GeometryGroupDictionary : Dictionary<FilterType, GeometryGroup> { }
}
