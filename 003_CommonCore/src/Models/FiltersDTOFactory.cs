using System;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;

namespace Common.Core.Models
{
    /// <summary>
    /// Makes a filter's description from the filters info, found by the filter kind's name.
    /// </summary>
    public class FiltersDTOFactory : IFiltersDTOFactory
    {
        private readonly IFiltersInfo _filtersInfo;

        public FiltersDTOFactory(IFiltersInfo filtersInfo)
        {
            _filtersInfo = filtersInfo;
        }

        public IFilterDTO CreateFilter(FilterType filterType)
        {
            var layerInfo = GetLayerInfo(filterType) ??
                            throw new ArgumentException($"The filters info has no filter {filterType}", nameof(filterType));

            // Each effect is cloned so the filter does not share effect objects with the info.
            return new FilterDTO(layerInfo.FilterType, layerInfo.Name, 0)
            {
                Effects = layerInfo.GetEffects(LayerTypeEnum.Image).Select(effect => (IEffectDTO)effect.Clone()).ToList()
            };
        }

        /// <summary>
        /// The filter's name before translation; the kind's own name when the info has no such filter.
        /// </summary>
        public string GetFilterNameOriginal(FilterType filterType)
        {
            return GetLayerInfo(filterType)?.NameRaw ?? filterType.ToString();
        }

        /// <summary>
        /// The filter the info lists under any of the kind's names (a kind of two names gives only
        /// one of them as its text).
        /// </summary>
        private AdjustmentLayerInfo GetLayerInfo(FilterType filterType)
        {
            return Enum.GetNames(typeof(FilterType)).Where(name => Enum.Parse<FilterType>(name) == filterType)
                .Select(name => _filtersInfo.GetAdjustmentLayerInfo(name)).FirstOrDefault(info => info != null);
        }
    }
}
