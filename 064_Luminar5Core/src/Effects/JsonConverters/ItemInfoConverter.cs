/*
 * Reads items declared as IItemInfo into FilterInfo objects and injects the filters factory, which
 * the JSON does not carry. Subclasses can override GetFilterInfo to change or reject each parsed
 * item.
 */
using System.Diagnostics.CodeAnalysis;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Luminar.Filters.Interfaces;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Luminar5.Core.Effects.JsonConverters.Base;
using Luminar.Filters.DataModels.PanelItems;
using Newtonsoft.Json.Linq;
using Unity;

namespace Luminar5.Core.Effects.JsonConverters
{
    internal class ItemInfoConverter : BaseJsonConverter<IItemInfo>
    {
        private readonly IFiltersFactory _filtersFactory;

        /// <summary>
        /// The ConcreteClassConverter makes any value declared as IItemInfo inside the nested parse
        /// read as a FilterInfo.
        /// </summary>
        [InjectionConstructor]
        public ItemInfoConverter(IFiltersFactory filtersFactory)
            : base(
                new ConcreteClassConverter<FilterInfo, IItemInfo>())
        {
            _filtersFactory = filtersFactory;
        }

        protected override IItemInfo DeserializeObject(JObject jObject)
        {
            return GetFilterInfo(jObject);
        }

        /// <summary>
        /// DeserializeObject returns whatever this method yields, so an override controls the
        /// converter's result.
        /// </summary>
        [return: NotNull]
        private protected virtual FilterInfo GetFilterInfo(JObject jObject)
        {
            var filterInfo = DeserializeObject<FilterInfo>(jObject);
            filterInfo.FiltersFactory = _filtersFactory;
            return filterInfo;
        }
    }
}
