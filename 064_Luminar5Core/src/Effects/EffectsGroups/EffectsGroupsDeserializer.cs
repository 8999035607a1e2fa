/*
 * Turns the two JSON strings from an effects groups provider into typed models: a list of tab
 * descriptions and the custom group map. Nothing is cached here, so every call fetches and parses
 * its JSON again. Callers such as the filters provider keep their own copies of the results.
 */
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Luminar5.Core.Effects.EffectsGroups
{
    internal class EffectsGroupsDeserializer : IEffectsGroupsDeserializer
    {
        #region Private fields
        private readonly IEffectsGroupsProvider _effectsGroupsProvider;
        #endregion

        #region Constructors (1)

        public EffectsGroupsDeserializer(IEffectsGroupsProvider effectsGroupsProvider)
        {
            _effectsGroupsProvider = effectsGroupsProvider;
        }

        #endregion //Constructors

        #region Public methods (1)

        public List<FiltersTabInfo> GetFiltersTabInfo()
        {
            return JsonConvert.DeserializeObject<List<FiltersTabInfo>>(_effectsGroupsProvider.GetEffectsGroupsJson());
        }

        public CustomFiltersGroups GetCustomGroupsFilters()
        {
            return JsonConvert.DeserializeObject<CustomFiltersGroups>(_effectsGroupsProvider.GetCustomEffectsGroupsJson());
        }
        #endregion //Public methods
    }
}
