/*
 * Variant of ItemInfoConverter that drops filters listed in its ignore set, which holds only
 * CustomLuts, by returning null for them.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Luminar.Filters.Interfaces;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Newtonsoft.Json.Linq;
using Unity;

namespace Luminar5.Core.Effects.JsonConverters
{
    internal class PluginItemInfoConverter : ItemInfoConverter
    {
        /// <summary>
        /// Compared against each parsed item's Identifier. Any filter type added here is dropped by
        /// this converter.
        /// </summary>
        private readonly HashSet<FilterType> _ignoreList = new()
            {
                FilterType.CustomLuts,
            };

        [InjectionConstructor]
        public PluginItemInfoConverter(IFiltersFactory filtersFactory)
            : base(filtersFactory)
        {
        }

        /// <summary>
        /// Parsing and factory injection still run before the check, so an ignored item must still
        /// be valid FilterInfo JSON.
        /// </summary>
        private protected override FilterInfo GetFilterInfo(JObject jObject)
        {
            var filterInfo = base.GetFilterInfo(jObject);
            if (_ignoreList.Contains(filterInfo.Identifier))
            {
                return null;
            }

            return filterInfo;
        }
    }
}
