/*
 * One filter entry in a group: it names a filter type and creates that filter's view through the
 * factory, which must be assigned before CreateView is called.
 */
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.Effects.JsonConverters;
using Newtonsoft.Json;
using System;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public class FilterInfo : IItemInfo
    {
        [JsonIgnore]
        public IFiltersFactory FiltersFactory { get; set; }
        [JsonIgnore]
        public string GroupIdentifier { get; set; }
        [JsonConverter(typeof(EnumConverter<FilterType>))]
        public FilterType Identifier { get; set; }

        public IFilterView CreateView(bool isCopy = false)
        {
            IFilterView filter = null;
            try
            {
                filter = FiltersFactory.GetOrCreateView(Identifier, isCopy);
                // Copies are labeled Favorites; other views keep the group identifier set by
                // ExtendedGroupInfo.
                filter.Data.GroupIdentifier = isCopy ? "Favorites" : GroupIdentifier;
            }
            catch (Exception e)
            {
                Log.Error($"Cann't create view for {Identifier}", e);
            }

            // On any failure, including a missing factory, the error is logged and null is
            // returned, which GenerateViews filters out.
            return filter;
        }
    }
}
