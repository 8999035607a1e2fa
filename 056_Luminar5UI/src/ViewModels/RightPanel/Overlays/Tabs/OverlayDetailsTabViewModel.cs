/*
 * Shows the settings of one overlay filter. On navigation it listens for the Escape key, then
 * builds and expands a filter view model in the background and publishes it as Filter once
 * expansion finishes. Pressing Escape or leaving the tab unselects the filter model. Leaving also
 * ends the subscription and disposes the filter.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Infrastructure.Common.Extensions;
using Common.UI.Events.KeyDownEvents;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar4.Filters.Models.Filters;
using Luminar5.Core.Filters.Factories;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs
{
    /// <summary>
    /// Details tab.
    /// </summary>
    public class OverlayDetailsTabViewModel : BaseLayersTabContent
    {
        private readonly OverlayFilterModel _filterModel;
        private readonly IOverlayFilterFactory _overlayFilterFactory;
        private readonly IEventAggregator _eventAggregator;
        
        private FilterViewModel? _filter;
        private SubscriptionToken? _escapeKeyEventSubscription;
        
        /// <inheritdoc />
        public FilterViewModel? Filter {
            get => _filter;
            private set => SetProperty(ref _filter, value);
        }

        /// <summary>
        /// Title.
        /// </summary>
        public string Caption => "Details for " + Filter?.Name;
        
        /// <inheritdoc />
        public OverlayDetailsTabViewModel(OverlayFilterModel filterModel, IOverlayFilterFactory overlayFilterFactory, IEventAggregator eventAggregator)
        {
            _filterModel = filterModel;
            _overlayFilterFactory = overlayFilterFactory;
            _eventAggregator = eventAggregator;
        }

        /// <inheritdoc />
        public override void OnNavigateTo()
        {
            // Prism delivers this on the UI thread, and with keepSubscriberReferenceAlive set to
            // false the event holds the handler weakly; the token kept here is what OnNavigateFrom
            // disposes to end the subscription.
            _escapeKeyEventSubscription = _eventAggregator.GetEvent<EscapeKeyDownEvent>()
                .Subscribe(OnEscapeKeyDownEvent, ThreadOption.UIThread, false);
            base.OnNavigateTo();
            // Started without awaiting, so navigation returns before the filter exists and Filter
            // stays null until expansion completes.
            StartMoveTextureAsync().DontAwaitLogError();
        }

        /// <inheritdoc />
        public override void OnNavigateFrom()
        {
            _escapeKeyEventSubscription?.Dispose();
            _filterModel.UnSelect();
            base.OnNavigateFrom();
            Filter?.Dispose();
            // Set through the field, so no change notice for Filter is raised after disposal.
            _filter = null;
        }

        private async Task StartMoveTextureAsync()
        {
            var filter = _overlayFilterFactory.CreateViewModel(_filterModel);
            await filter.ExpandAsync().KeepContext();
            Filter = filter;
        }

        private void OnEscapeKeyDownEvent(KeyEventArgs args)
        {
            _filterModel.UnSelect();
        }
    }
}
