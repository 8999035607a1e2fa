using System;
using System.Linq;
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
            var layerInfo = _filtersInfo.GetAdjustmentLayerInfo(filterType.ToString()) ??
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
            return _filtersInfo.GetAdjustmentLayerInfo(filterType.ToString())?.NameRaw ?? filterType.ToString();
        }
    }
}
