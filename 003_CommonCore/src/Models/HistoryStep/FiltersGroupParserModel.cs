using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.HistoryStep
{
    /// <summary>
    /// Brings a layer's filters to the state a history step recorded: filters the step lacks are removed, missing ones added, and changed effects and filter values set again.
    /// </summary>
    public class FiltersGroupParserModel
    {
        private readonly ICommonLayersManager _layersManager;

        public FiltersGroupParserModel(ICommonLayersManager layersManager)
        {
            _layersManager = layersManager;
        }

        /// <summary>
        /// Removes, from the layer and from the current list, the filters the step has none of the
        /// same id or type at.
        /// </summary>
        public void DeleteWasteFilters(IImageDocument document, uint layerID, List<IFilterDTO> historyFilters, List<IFilterDTO> currentFilters,
            CancellationToken cancellationToken)
        {
            if (currentFilters == null)
            {
                return;
            }

            foreach (var filter in currentFilters.ToList())
            {
                if (historyFilters == null || !historyFilters.Any(history => history.ID == filter.ID || history.FilterType == filter.FilterType))
                {
                    _layersManager.RemoveFilter(document, layerID, filter.ID, cancellationToken);
                    currentFilters.Remove(filter);
                }
            }
        }

        /// <summary>
        /// The current filter the step's filter is: the one of its id, else one of its type, preferring
        /// the one at the same position.
        /// </summary>
        public IFilterDTO FindFilter(IFilterDTO historyFilter, int position, List<IFilterDTO> currentFilters)
        {
            if (currentFilters == null)
            {
                return null;
            }

            var byId = currentFilters.FirstOrDefault(filter => filter.ID == historyFilter.ID);
            if (byId != null)
            {
                return byId;
            }

            if (position < currentFilters.Count && currentFilters[position].FilterType == historyFilter.FilterType)
            {
                return currentFilters[position];
            }

            return currentFilters.FirstOrDefault(filter => filter.FilterType == historyFilter.FilterType);
        }

        public IFilterDTO AddFilter(IImageDocument document, uint layerID, IFilterDTO historyFilter)
        {
            return _layersManager.AddFilter(document, layerID, historyFilter.Name, historyFilter);
        }

        public void SetFiltersGroupUuid(IFiltersGroupDTO filtersGroup, string uuid)
        {
            if (filtersGroup is FiltersGroupDTO group)
            {
                group.Uuid = uuid;
            }
        }

        /// <summary>
        /// Sets the effect again when the step recorded another state of it.
        /// </summary>
        public void CheckEffectState(IImageDocument document, uint layerID, uint filterID, IEffectDTO historyEffect, IEffectDTO currentEffect,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (currentEffect == null || currentEffect.State == historyEffect.State)
            {
                return;
            }

            _layersManager.SetEffectParameter(document, currentEffect, historyEffect);
        }

        /// <summary>
        /// Sets the filter's opacity, blending and switch as the step recorded them.
        /// </summary>
        public void CheckFilterValues(IImageDocument document, uint layerID, IFilterDTO historyFilter, IFilterDTO currentFilter)
        {
            if (currentFilter.Opacity != historyFilter.Opacity)
            {
                _layersManager.SetFilterOpacity(document, layerID, currentFilter.ID, historyFilter.Opacity);
            }

            if (currentFilter.BlendMode != historyFilter.BlendMode)
            {
                _layersManager.SetFilterBlendMode(document, layerID, currentFilter.ID, historyFilter.BlendMode);
            }

            if (currentFilter.LayerEnabled != historyFilter.LayerEnabled)
            {
                _layersManager.SetFilterEnabled(document, layerID, currentFilter.ID, historyFilter.LayerEnabled == LayerEnabledEnum.Enabled);
            }
        }
    }
}
