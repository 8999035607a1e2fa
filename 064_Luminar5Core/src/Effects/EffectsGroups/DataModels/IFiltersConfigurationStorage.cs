/*
 * Contract for objects that expose a settable list of extended group info entries.
 */
using System.Collections.Generic;
using Luminar.Filters.DataModels.PanelItems;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public interface IFiltersConfigurationStorage
    {
        List<IExtendedGroupInfo> ToolsGroups { get; set; }
    }
}
