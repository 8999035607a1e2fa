/*
 * Builds, once in the constructor, a map from each filter group type to the filter types it
 * contains. Five groups come from tab entries in the effects groups JSON, and the local masking
 * group comes from the custom groups JSON, whose names are converted to filter types. Both JSON
 * documents are parsed on first use and kept in fields. FTUnknown entries are dropped from every
 * list, and later lookups only read the prebuilt map.
 */
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Luminar5.Core.Effects.EffectsGroups;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Storages;

namespace Luminar5.Core.Providers
{
    public class L5FiltersIdentifiersProvider : IFiltersIdentifiersProvider
    {
        #region Fields (4)

        /// <summary>
        /// Prebuilt group map, filled in the constructor and not changed afterwards.
        /// </summary>
        private readonly Dictionary<FilterGroupType, List<FilterType>> _filtersGroups;
        private readonly EffectsGroupsDeserializer _deserializer;
        /// <summary>
        /// Caches of the parsed JSON, null until first requested.
        /// </summary>
        private List<FiltersTabInfo> _effectsGroups;
        private CustomFiltersGroups _customGroups;

        #endregion //Fields

        #region Constructors (1)

        public L5FiltersIdentifiersProvider()
        {
            _deserializer = new EffectsGroupsDeserializer(new EffectsGroupsProvider());
            // Must run after _deserializer is set, since building the map reads both JSON
            // documents through it.
            _filtersGroups = GetFiltersGroups();
        }

        #endregion //Constructors

        #region Public methods (1)

        /// <summary>
        /// Throws KeyNotFoundException for any group type outside the six keys added in
        /// GetFiltersGroups.
        /// </summary>
        public List<FilterType> GetFilterIdentifiers(FilterGroupType groupType) => _filtersGroups[groupType];

        #endregion //Public methods

        #region Private methods (4)

        private Dictionary<FilterGroupType, List<FilterType>> GetFiltersGroups()
        {
            return new Dictionary<FilterGroupType, List<FilterType>>()
            {
                {FilterGroupType.Essential, GetFilterIdentifier(TabIdentifierEnum.Canvas)},
                {FilterGroupType.Portrait, GetFilterIdentifier(TabIdentifierEnum.Portrait)},
                {FilterGroupType.Canvas, GetFilterIdentifier(TabIdentifierEnum.Essentials)},
                {FilterGroupType.Creative, GetFilterIdentifier(TabIdentifierEnum.Creative)},
                {FilterGroupType.Pro, GetFilterIdentifier(TabIdentifierEnum.Pro)},
                { FilterGroupType.LocalMaskingGroup, GetCustomFiltersGroup(TabIdentifierEnum.LocalMaskingGroup) }
            };
        }

        private List<FilterType> GetFilterIdentifier(TabIdentifierEnum identifier)
        {
            var result = new List<FilterType>();
            // A missing tab yields an empty list rather than an error; if several entries share
            // the identifier, only the first is used.
            var tabInfo = GetEffectsGroups().FirstOrDefault(x => x.Identifier == identifier);

            if (tabInfo != null)
            {
                var filtersList = tabInfo.Items.Select(x => x.Identifier);
                result = GetFilters(filtersList);
            }

            return result;
        }

        private List<FilterType> GetCustomFiltersGroup(TabIdentifierEnum identifier)
        {
            var result = new List<FilterType>();
            // The null-conditional operators cover missing JSON or a missing CustomGroups map, but
            // the indexer still throws if the map lacks this identifier.
            var mask = GetCustomFiltersGroups()?.CustomGroups?[identifier]; 
            if(mask != null)
            {
                var filtersList = mask.Select(x=>x.ToFilterType());
                result = GetFilters(filtersList);
            }
            
            return result;
        }

        private List<FilterType> GetFilters(IEnumerable<FilterType> filtersList)
        {
            var result = new List<FilterType>();
            foreach (var item in filtersList)
            {
                // Skips FTUnknown entries; the remaining filters keep their source order.
                if (item == FilterType.FTUnknown)
                {
                    continue;
                }

                result.Add(item);
            }

            return result;
        }

        #region Powered by json

        private List<FiltersTabInfo> GetEffectsGroups()
        {
            // A null parse result is not cached, so the JSON would be read again on the next call.
            return _effectsGroups ?? (_effectsGroups = _deserializer.GetFiltersTabInfo());
        }

        private CustomFiltersGroups GetCustomFiltersGroups()
        {
            return _customGroups ?? (_customGroups = _deserializer.GetCustomGroupsFilters());
        }

        #endregion //Powered by json

        #endregion //Private methods
    }
}
