/*
 * Runs the object-selection preview for the current image and moves on to the SmartObject module
 * once its mask is ready. Entering the tab records the current instrument's filter type and calls
 * Init, which starts the SAM preview on the composer and subscribes to SmartObjectMaskInitialized.
 * The handler stores the flag behind IsInProgress, unsubscribes, and navigates only if the
 * instrument still has the recorded filter type. Leaving the tab finishes preview mode, resets the
 * flag and unsubscribes. It also hides the mask unless the brush settings ask for it to stay
 * visible.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.SmartObjectBrush.ViewModels;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class AiSmartSelectionTabViewModel : BaseAiTabViewModel
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly INavigationManager _navigationManager;
        private readonly ICurrentInstrumentStorage _instrumentStorage;

        /// <summary>
        /// Set by the composer callback and cleared by CleanPreviousResults; a new or cleared tab
        /// therefore reports that it is in progress.
        /// </summary>
        private bool _isSmartObjectMaskInitialized;

        /// <summary>
        /// Captured on entering the tab, so a late callback does not navigate once the user has
        /// switched to an instrument with a different filter type.
        /// </summary>
        private FilterType _currentFilterType;

        public SmartObjectMaskingSettingsViewModel SettingsViewModel { get; }


        public override bool IsInProgress => !_isSmartObjectMaskInitialized;


        public AiSmartSelectionTabViewModel(SmartObjectMaskingSettingsViewModel brushSettingsViewModel, IImageComposerStorage composerStorage, 
            INavigationManager navigationManager, IEventAggregator eventAggregator, ICurrentInstrumentStorage instrumentStorage) : 
                base(MaskingType.AiSmartSelection, composerStorage, navigationManager, eventAggregator, instrumentStorage)
        {
            SettingsViewModel = brushSettingsViewModel;
            _navigationManager = navigationManager;
            _instrumentStorage = instrumentStorage;
            _composerStorage = composerStorage;
        }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();

            // Read after the base navigation has run, so it reflects the instrument as it stands
            // on entering this tab.
            _currentFilterType = _instrumentStorage.CurrentInstrument.FilterType;
            Init();
        }

        public void Init()
        {
            if (_composerStorage.CurrentImageComposer != null)
            {
                // Raised before the preview starts so the UI shows the in-progress state at once;
                // with no composer, nothing starts and no notification is raised.
                RaisePropertyChanged(nameof(IsInProgress));

                _composerStorage.CurrentImageComposer.StartDetectSAMPreview();
                _composerStorage.CurrentImageComposer.SmartObjectMaskInitialized += OnSmartObjectMaskInitialized;
            }
        }

        public override void OnNavigateFrom()
        {
            base.OnNavigateFrom();

            if (_composerStorage.CurrentImageComposer != null)
            {
                // Preview mode is ended before the flag is reset and the handlers are detached.
                _composerStorage.CurrentImageComposer.FinishSAMPreviewMode();

                CleanPreviousResults();
                UnsubscribeFromEvents();
            }

            // The != true test treats a null instrument, null brush settings and a false flag
            // alike, so the mask is hidden in each of these cases.
            if (_instrumentStorage.CurrentInstrument?.BrushSettings?.IsMaskVisible != true)
            {
                _composerStorage.CurrentImageComposer?.SetShowMask(showMask: false);
            }
        }

        public override void Unload()
        {
            base.Unload();

            CleanPreviousResults();
            UnsubscribeFromEvents();
        }

        private void OnSmartObjectMaskInitialized(bool initialized)
        {
            // The handler unsubscribes and may navigate whatever value arrives; a false value only
            // keeps IsInProgress true.
            _isSmartObjectMaskInitialized = initialized;
            RaisePropertyChanged(nameof(IsInProgress));

            if (_composerStorage.CurrentImageComposer != null)
            {
                _composerStorage.CurrentImageComposer.SmartObjectMaskInitialized -= OnSmartObjectMaskInitialized;

                // Navigation happens only if the current instrument exists and has the same filter
                // type that was recorded in OnNavigateTo.
                if (_instrumentStorage.CurrentInstrument != null && _instrumentStorage.CurrentInstrument.FilterType == _currentFilterType)
                {
                    _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.SmartObject);
                }
            }
        }

        protected override void CleanPreviousResults()
        {
            // Only the flag is reset, so IsInProgress reads true again until the next callback
            // arrives.
            _isSmartObjectMaskInitialized = false;
        }

        protected override void ResetTabState()
        {
            // Resetting goes straight to the SmartObject module and then restarts the preview
            // through Init.
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.SmartObject);

            Init();
        }
    }
}
