using System;
using Common.Core.DataModels.Filters;
using Common.Core.Interfaces;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Logics;
using Luminar.Core.Containers;
using Prism.Events;

namespace Luminar.FiltersPanel.Models
{
    /// <summary>
    /// Adds the filters picked in the filters panel to the current document, closes the panel and
    /// relays the document's current layer and filters group changes to the panel.
    /// </summary>
    public class FiltersPanelModel
    {
        private readonly IEventAggregator _eventAggregator;

        public event Action<ILayer> CurrentLayerChanged;

        public event Action<FiltersGroupChangedParameters> FiltersGroupChanged;

        public FiltersPanelModel(LuminarContainer container)
        {
            Container = container;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _eventAggregator.GetEvent<Common.Core.Events.DocumentEvents.CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<Common.Core.Events.DocumentEvents.FiltersGroupChanged>().Subscribe(OnFiltersGroupChanged, ThreadOption.UIThread);
        }

        public LuminarContainer Container { get; }

        /// <summary>
        /// With no open document nothing is added.
        /// </summary>
        public void AddFilter(string filterIdentifier, string filterName)
        {
            IImageDocument document = Container.CurrentImageDocument;
            document?.FiltersService.AddFilter(document, filterIdentifier, filterName);
        }

        public void CloseAddPanel()
        {
            _eventAggregator.GetEvent<FiltersPanelVisibilityChanged>().Publish(false);
        }

        private void OnCurrentLayerChanged(ILayer layer)
        {
            CurrentLayerChanged?.Invoke(layer);
        }

        private void OnFiltersGroupChanged(FiltersGroupChangedParameters parameters)
        {
            FiltersGroupChanged?.Invoke(parameters);
        }
    }
}
