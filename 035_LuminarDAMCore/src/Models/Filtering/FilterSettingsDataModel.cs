using System.Collections.Generic;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models.Filtering
{
    /// <summary>
    /// A node's filters: the attribute filters that are on, and how RAW and JPG pairs show.
    /// </summary>
    public class FilterSettingsDataModel
    {
        public Dictionary<FilterTypeEnum, string> AttributesFilter { get; } = new Dictionary<FilterTypeEnum, string>();

        public RawJpgPairDisplayOptions RawJpgFilter { get; set; }
    }
}
