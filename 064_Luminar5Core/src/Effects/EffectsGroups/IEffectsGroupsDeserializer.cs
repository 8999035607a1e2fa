/*
 * Contract for reading tab descriptions and custom filter groups from effects groups JSON.
 */
using System.Collections.Generic;
using Luminar5.Core.Effects.EffectsGroups.DataModels;

namespace Luminar5.Core.Effects.EffectsGroups
{
    public interface IEffectsGroupsDeserializer
    {
        List<FiltersTabInfo> GetFiltersTabInfo();
        CustomFiltersGroups GetCustomGroupsFilters();
    }
}
