/*
 * Holds the tool group list, which starts as an empty list, so it is not null unless a caller
 * assigns null.
 */
using System.Collections.Generic;
using Luminar.Filters.DataModels.PanelItems;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public class FiltersConfigurationStorage : IFiltersConfigurationStorage
    {
        public List<IExtendedGroupInfo> ToolsGroups { get; set; } = new List<IExtendedGroupInfo>();
    }
}
