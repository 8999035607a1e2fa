/*
 * Builds filter DTO trees from adjustment-layer info looked up by filter type. CreateFilter
 * fetches the layer info from the injected IFiltersInfo and throws if none exists. It then
 * converts that info and, recursively, its Child entries into FilterDTO objects, and each child
 * gets its parent's ID as its layer ID. Before being attached to a DTO, each effect is passed
 * through Clone and regrouped by effect name.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Unity;

namespace Luminar.RightPanel.Filters
{
    public class FiltersDTOFactory : IFiltersDTOFactory
    {
        private readonly IFiltersInfo _filtersInfo;
        
        [InjectionConstructor]
        public FiltersDTOFactory(IFiltersInfo filtersInfo)
        {
            _filtersInfo = filtersInfo;
        }

        public IFilterDTO CreateFilter(FilterType filterType) => CreateFiltersGroupDTO(filterType);

        /// <summary>
        /// Falls back to the enum's name when no layer info exists for the type, whereas
        /// CreateFilter throws in that case.
        /// </summary>
        public string GetFilterNameOriginal(FilterType filterType) => _filtersInfo.GetAdjustmentLayerInfo(filterType)?.NameOriginal ?? filterType.ToString();

        private IFilterDTO CreateFiltersGroupDTO(FilterType filterType)
        {
            AdjustmentLayerInfo layer = _filtersInfo.GetAdjustmentLayerInfo(filterType) ??
                                        throw new System.ArgumentException($"_filtersInfo does not contains layer with id ={filterType}", nameof(filterType));

            // The root DTO gets layer ID 0, and descendants get their parent's ID through
            // CreateFilterDTO.
            return CreateFilterDTO(layer, 0);
        }

        private static IFilterDTO CreateFilterDTO(AdjustmentLayerInfo layerInfo, uint layerId)
        {
            List<EffectsGroup> effectsGroups = layerInfo.GetEffectsGroups();
            var filter = new FilterDTO(layerInfo.FilterType, layerInfo.Name, layerInfo.NameOriginal, layerInfo.Order, effectsGroups, layerId: layerId);
            List<IEffectDTO> effects = layerInfo.GetAllEffects();
            filter.Effects = CreateFilterEffectsList(effects);  

            // Each child is built with filter.ID as its layerId. When Child is null, SubFilters
            // stays null rather than becoming an empty list.
            filter.SubFilters = layerInfo.Child?.Select(x => CreateFilterDTO(x, filter.ID)).ToExtendedReadOnly();

            return filter;
        }

        private static List<IEffectDTO> CreateFilterEffectsList(List<IEffectDTO> infoEffectDTO)
        {
            List<IEffectDTO> result = new();

            // Grouping puts effects with the same name next to each other, with names in order of
            // first appearance; for example A1, B, A2 becomes A1, A2, B. Every effect is kept, and
            // none is dropped as a duplicate.
            foreach (IGrouping<string, IEffectDTO> x in infoEffectDTO.GroupBy(p => p.EffectName, x => x))
            {
                List<IEffectDTO> t = new();

                foreach (IEffectDTO v in x)
                {
                    IEffectDTO item = (IEffectDTO)v.Clone();
                    t.Add(item);
                }

                result.AddRange(t);
            }

            return result;
        }
    }
}
