using System;
using System.Linq;
using Common.Core.DataModels.Filters;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// The filters of one document's layers, as the filter models that show them see it: relays
    /// the editor core's notices of a changed filters group and of an updated effect when they
    /// concern a layer of that document. The subscriptions last as long as the program, so a model
    /// that holds a group goes on hearing of it.
    /// </summary>
    public class FiltersGroupModel
    {
        private readonly IImageDocument _document;

        public FiltersGroupModel(IImageDocument document)
        {
            _document = document;
            var eventAggregator = EventContainer.EventInstance.EventAggregator;
            eventAggregator.GetEvent<Common.Core.Events.DocumentEvents.FiltersGroupChanged>().Subscribe(OnFiltersGroupChanged, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<Common.Core.Events.DocumentEvents.EffectUpdated>().Subscribe(OnEffectUpdated, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// The layer's id and its new filters group.
        /// </summary>
        public event Action<uint, IFiltersGroupDTO> FiltersGroupChanged;

        /// <summary>
        /// The layer's id, the filter's id and the effect as it now is (null when it was reset).
        /// </summary>
        public event Action<uint, uint, IEffectDTO> EffectUpdated;

        private void OnFiltersGroupChanged(FiltersGroupChangedParameters parameters)
        {
            if (IsDocumentLayer(parameters.LayerID))
            {
                FiltersGroupChanged?.Invoke(parameters.LayerID, parameters.FiltersGroup);
            }
        }

        private void OnEffectUpdated(EffectUpdatedParameters parameters)
        {
            if (IsDocumentLayer(parameters.LayerID))
            {
                EffectUpdated?.Invoke(parameters.LayerID, parameters.FilterID, parameters.Effect);
            }
        }

        private bool IsDocumentLayer(uint layerID)
        {
            return _document?.Layers?.Any(x => x.ID == layerID) == true;
        }
    }
}
