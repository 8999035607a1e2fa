/*
 * Runs background removal for portraits. On entering the tab, it asks the current image composer
 * whether the image contains a human and treats the tab as busy until the answer arrives.
 * IsInProgress is the inverse of the answered flag, which CleanPreviousResults clears so that the
 * next visit asks again. Removal targets the human object and sends an analytics event. The
 * transparency and refinement overrides give the base class this tab's event identifiers.
 */
using Analytics = Common.Web.Helpers.Analytics;
using System.Windows;
using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Interfaces;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class PortraitBackgroundTabViewModel : BaseBackgroundRemovalTabViewModel
    {
        private bool _checkHumanObjects;
        private bool _isHumanFound;
        private readonly IImageComposerStorage _composerStorage;
        
        public string NoHumanFoundText => TranslatorExtension.Translate("No portrait found");
        
        /// <summary>
        /// True until OnHasAiObjectObtained has run, and true again after CleanPreviousResults.
        /// </summary>
        public override bool IsInProgress => !_checkHumanObjects;

        public bool IsHumanFound
        {
            get => _isHumanFound;
            set => SetProperty(ref _isHumanFound, value);
        }

        public PortraitBackgroundTabViewModel(PaintBrushSettingsViewModel brushSettingsViewModel, INavigationManager navigationManager,
            IUIController uiController, IEventAggregator eventAggregator, IBrushHistoryManager brushHistoryManager,
            IImageComposerStorage composerStorage, ICurrentInstrumentStorage instrumentStorage, IFreemiumFeatureHelper freemiumFeatureHelper, ILongProcessingManager longProcessingManager)
            : base(MaskingType.PortraitBackground, brushSettingsViewModel, composerStorage, navigationManager, eventAggregator, brushHistoryManager, instrumentStorage, uiController, freemiumFeatureHelper, longProcessingManager)
        {
            _composerStorage = composerStorage;
        }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            
            // Asks only when no answer is held yet; the request is sent before the result handler
            // is attached.
            if (IsInProgress && _composerStorage.CurrentImageComposer != null)
            {
                _composerStorage.CurrentImageComposer.HasAiObject(AIMaskingObject.Human);
                _composerStorage.CurrentImageComposer.HasAiObjectObtained += OnHasAiObjectObtained;
                
                RaisePropertyChanged(nameof(IsInProgress));
            }
        }

        public override void OnNavigateFrom()
        {
            // Detaches the answer handler, so a result arriving after the tab is left no longer
            // updates this view model.
            if (_composerStorage.CurrentImageComposer != null)
                _composerStorage.CurrentImageComposer.HasAiObjectObtained -= OnHasAiObjectObtained;
            
            base.OnNavigateFrom();
        }

        /// <summary>
        /// Requests removal for the human object and attaches the completion handler that
        /// BackgroundRemoved later detaches. CurrentImageComposer is dereferenced directly, so a
        /// composer must be current.
        /// </summary>
        protected override void RemoveBackground()
        {
            base.RemoveBackground();
            
            _composerStorage.CurrentImageComposer.RemoveBackgroundForObject(AIMaskingObject.Human);
            _composerStorage.CurrentImageComposer.BackgroundRemoved += OnBackgroundRemoved;
            
            Analytics.Send(AnalyticsEventsEnum.BackgroundRemovalApply, "Remove");
        }

        protected override void BackgroundRemoved()
        {
            _composerStorage.CurrentImageComposer.BackgroundRemoved -= OnBackgroundRemoved;
        }

        protected override void CleanPreviousResults()
        {
            base.CleanPreviousResults();
            _checkHumanObjects = false;
        }
        
        /// <summary>
        /// Raises only IsRemoving and RemoveButtonText for the view.
        /// </summary>
        protected override void UpdateProperties()
        {
            RaisePropertyChanged(nameof(IsRemoving));
            RaisePropertyChanged(nameof(RemoveButtonText));
        }
        
        protected override AnalyticsEventsEnum GetTransparencyAnalyticsEvent()
        {
            return AnalyticsEventsEnum.PortraitBackgroundRemovalTransparencyChanged;
        }
        
        protected override AnalyticsEventsEnum GetRefinementAnalyticsEvent()
        {
            return AnalyticsEventsEnum.PortraitBackgroundRemovalRefinementChanged;
        }
        
        /// <summary>
        /// Marks the check as answered and stores the result, then announces the IsInProgress
        /// change that follows from the flag.
        /// </summary>
        private void OnHasAiObjectObtained(bool isHasAiObject)
        {
            _checkHumanObjects = true;
            IsHumanFound = isHasAiObject;
            
            RaisePropertyChanged(nameof(IsInProgress));
        }
    }
}
