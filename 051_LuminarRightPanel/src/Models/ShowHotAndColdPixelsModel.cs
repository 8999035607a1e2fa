/*
 * Connects the clipping-overlay toggles to the current image composer and to the app's event bus.
 * Hot and cold pixel flags go to whichever composer is current, and nothing happens when none is.
 * The model also publishes clipping visibility and decides whether the toggle command may run,
 * using the module it tracks from navigation events. It raises HideClipping when the composer is
 * being cleaned or the right-panel mode changes, so its owner can switch the overlay off.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Prism.Events;

namespace Luminar.RightPanel.Models
{
    public class ShowHotAndColdPixelsModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private NavigationToViewEnum _currentModule;

        public event Action HideClipping;

        public ShowHotAndColdPixelsModel(
            IImageComposerStorage composerStorage,
            IRightPanelStateReporter rightPanelStateReporter)
        {
            _composerStorage = composerStorage;
            _rightPanelStateReporter = rightPanelStateReporter;

            // Taken from the static EventContainer rather than from the constructor parameters.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            // Init runs inside the constructor, so the subscriptions exist as soon as the object
            // does, and nothing here removes them.
            Init();
        }

        public void SetShowColdPixels(bool showColdPixels)
        {
            _composerStorage.CurrentImageComposer?.SetShowColdPixels(showColdPixels);
        }

        public void SetShowHotPixels(bool showHotPixels)
        {
            _composerStorage.CurrentImageComposer?.SetShowHotPixels(showHotPixels);
        }

        public void PublishClippingVisibilityChanged(bool state)
        {
            _eventAggregator.GetEvent<ClippingVisibilityChangedEvent>().Publish(state);
        }

        public bool ShowHideClippingCanExecute()
        {
            // True only in the Loupe module while the right panel is in Edit mode.
            return _currentModule == NavigationToViewEnum.Loupe &&
                   _rightPanelStateReporter.IsCurrentMode(NavigationToViewRightPanelEnum.Edit);
        }

        private void Init()
        {
            // The module is read before subscribing, so the can-execute check is correct even
            // before the first navigation event arrives.
            _currentModule = NavigationManager.Instance.GetCurrentModule();

            _composerStorage.ComposerCleaning += OnComposerCleaning;
            // UIThread delivery keeps the writes to _currentModule on the UI thread.
            _eventAggregator.GetEvent<Common.Infrastructure.Events.Navigation.NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<Common.Infrastructure.Events.Navigation.NavigationToModuleRightPanelEvent>().Subscribe(OnNavigationToModuleRightPanelChanged, ThreadOption.UIThread);
        }

        private void OnComposerCleaning(IImageComposer composer)
        {
            HideClipping?.Invoke();
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum view)
        {
            _currentModule = view;
        }

        private void OnNavigationToModuleRightPanelChanged(NavigationToViewRightPanelEnum rightPanelView)
        {
            // Any right-panel mode change hides clipping, whatever the new mode is.
            HideClipping?.Invoke();
        }
    }
}
