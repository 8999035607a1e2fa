/*
 * Creates the details tab for a single overlay filter. Each call returns a new
 * OverlayDetailsTabViewModel over the given OverlayFilterModel, sharing this factory's overlay
 * filter factory and event aggregator. The result is typed as BaseLayersTabContent so callers can
 * treat it as generic tab content.
 */
using Luminar4.Filters.Models.Filters;
using Luminar5.Core.Filters.Factories;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Factories
{
    public class OverlayDetailsFactory
    {
        private readonly IOverlayFilterFactory _overlayFilterFactory;
        private readonly IEventAggregator _eventAggregator;

        public OverlayDetailsFactory(IOverlayFilterFactory overlayFilterFactory, IEventAggregator eventAggregator)
        {
            _overlayFilterFactory = overlayFilterFactory;
            _eventAggregator = eventAggregator;
        }

        public BaseLayersTabContent CreateOverlayDetailsTab(OverlayFilterModel filter)
        {
            return new OverlayDetailsTabViewModel(filter, _overlayFilterFactory, _eventAggregator);
        }
    }
}
