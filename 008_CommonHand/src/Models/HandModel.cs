/*
 * Turns on the zoom, compare and quick-compare toolbar buttons by publishing true on three Prism
 * events when hand mode is entered. Before that, a layers manager, if one was given, sets the mode
 * layout for the document. The event aggregator comes either from the shared event container or
 * from the caller, depending on which constructor is used.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Logics;
using Prism.Events;
using Common.Infrastructure.Events.EditingEvents;

namespace Common.Hand.Models
{
    public class HandModel
    {
        protected readonly IEventAggregator _eventAggregator;
        private readonly ILayersManager _layersManager;

        public HandModel(ILayersManager layersManager)
        {
            // Takes the aggregator from the shared event container, so these events reach
            // subscribers of that single instance.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _layersManager = layersManager ?? throw new System.ArgumentNullException(nameof(layersManager));  
        }

        /// <summary>
        /// Without a layers manager: NavigateTo only turns the toolbar buttons on.
        /// </summary>
        public HandModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void NavigateTo(IImageDocument document)
        {
            // Skipped when the model was made without a layers manager.
            _layersManager?.SetCurrentModeLayout(document);
            // The three events are published after the layout call and only ever with true;
            // nothing in this class publishes false.
            _eventAggregator.GetEvent<ZoomEnabled>().Publish(true);
            _eventAggregator.GetEvent<CompareEnabled>().Publish(true);
            _eventAggregator.GetEvent<QuickCompareEnabled>().Publish(true);      
        }

        public void NavigateFrom()
        {
        }
    }
}
