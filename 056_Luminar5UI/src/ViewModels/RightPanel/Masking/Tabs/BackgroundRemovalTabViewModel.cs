/*
 * Runs the background-removal masking tab. On entry it asks the current image composer for an AI
 * preview. When the detected objects arrive, it wraps each one in a BackgroundMaskObjectViewModel
 * for the view. Removing the background disables those items, starts removal on the composer and
 * listens for the composer's completion event. The BackgroundRemoved override hides the list, may
 * raise a like/dislike prompt and unhooks that listener. Brush history steps re-sync which objects
 * are checked, and every refresh of the list leaves the SelectAll entry checked and disabled.
 */
using System.Collections.ObjectModel;
using Common.Core;
using Common.Core.Events.FiltersCommandEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Extensions;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Settings.Helpers;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.UI.Events;
using Luminar5.UI.Models.RightPanel;
using Luminar5.UI.ViewModels.TopMenu;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Brush.ViewModels;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    /// <summary>
    /// Defines background removal filter UI logic
    /// </summary>
    public class BackgroundRemovalTabViewModel : BaseBackgroundRemovalTabViewModel
    {
        #region ReadOnly fields

        private readonly IImageComposerStorage _composerStorage;
        private readonly IUIController _uiController;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private readonly INavigationManager _navigationManager;
        private readonly IPerformanceLogger _performanceLogger;
        private readonly ILongProcessingManager _longProcessingManager;
        private readonly ICommonSettings _commonSettings;
        private readonly IApplicationInfo _applicationInfo;

        #endregion

        #region Backing Fields

        private bool _isMaskObjectsVisible;
        private bool _isShowFeedback;
        /// <summary>
        /// Key for the feedback counter; the same key is used to increase and read the count, so
        /// both calls touch one counter.
        /// </summary>
        private static string BgRemoval = "BackgroundRemoval";
        #endregion

        #region Properties

        public ObservableCollection<BackgroundMaskObjectViewModel> MaskObjects { get; private set; }

        /// <summary>
        /// A null collection and an empty one both give false.
        /// </summary>
        public bool IsRemoveButtonVisible => MaskObjects?.Any() == true;

        public bool IsMaskObjectsVisible
        {
            get => _isMaskObjectsVisible;
            set => SetProperty(ref _isMaskObjectsVisible, value);
        }
        
        public bool IsShowFeedback
        {
            get => _isShowFeedback;
            set => SetProperty(ref _isShowFeedback, value);
        }
      
        #endregion

        #region Commands

        private DelegateCommand _likeCommand;
        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand LikeCommand => _likeCommand ?? (_likeCommand = new DelegateCommand(OnLikeCommandExecute));

        private DelegateCommand _dislikeCommand;
        public DelegateCommand DislikeCommand => _dislikeCommand ?? (_dislikeCommand = new DelegateCommand(OnDislikeCommandExecute));

        #endregion

        #region Constructors

        public BackgroundRemovalTabViewModel(PaintBrushSettingsViewModel brushSettingsViewModel,
            INavigationManager navigationManager, IUIController uiController, IEventAggregator eventAggregator,
            IBrushHistoryManager brushHistoryManager, IImageComposerStorage composerStorage,
            ICurrentInstrumentStorage instrumentStorage, IFreemiumFeatureHelper freemiumFeatureHelper,
            ILongProcessingManager longProcessingManager, ICommonSettings commonSettings, IApplicationInfo applicationInfo)
            : base(MaskingType.BackgroundRemoval, brushSettingsViewModel, composerStorage, navigationManager, eventAggregator, brushHistoryManager,
                instrumentStorage, uiController, freemiumFeatureHelper, longProcessingManager)
        {
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _uiController = uiController;
            _navigationManager = navigationManager;
            _brushHistoryManager = brushHistoryManager;
            _longProcessingManager = longProcessingManager;
            _commonSettings = commonSettings;
            _applicationInfo = applicationInfo;

            // Subscribed once for the view model's lifetime, so history steps re-sync checkboxes
            // even while the tab is not shown.
            _brushHistoryManager.LocalHistoryStepChanged += OnLocalHistoryStepChanged;

            // Its start is written in OnNavigateTo and its end in OnAiMaskingReceived, so it times
            // the wait for the AI preview.
            _performanceLogger = LoggersFactory.CreatePerformanceLogger();
        }

        #endregion

        #region Base

        public override void OnNavigateTo()
        {
            _performanceLogger.WriteLogStart(TypeName, true);
            base.OnNavigateTo();

            if (_composerStorage.CurrentImageComposer != null)
            {
                // Marks background removal as a long process; OnAiMaskingReceived clears this flag
                // when the objects arrive.
                _longProcessingManager.SetProcessStatus(true, FilterType.BackgroundRemoval);
                _composerStorage.CurrentImageComposer.StartBackgroundRemovalPreview();
                // Attached on every entry and detached in OnNavigateFrom, so each visit adds
                // exactly one handler.
                _composerStorage.CurrentImageComposer.BackgroundRemovalObtained += OnAiMaskingReceived;

                // IsInProgress is computed from the base readiness flag, so the view must be told
                // to re-read it.
                RaisePropertyChanged(nameof(IsInProgress));
            }
        }

        public override void OnNavigateFrom()
        {
            // Any open feedback prompt is dropped, so it does not reappear on the next visit.
            CloseFeedback();
            if (_composerStorage.CurrentImageComposer != null)
            {
                _composerStorage.CurrentImageComposer.BackgroundRemovalObtained -= OnAiMaskingReceived;
            }
            
            // Unless the BackgroundRemovalOn module is current, control returns to the document
            // editing area.
            if (!_navigationManager.IsCurrentModule(NavigationToViewEnum.BackgroundRemovalOn))
            {
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.EditingAreaDocuments);
            }
            
            base.OnNavigateFrom();
        }

        protected override void ResetTabState()
        {
            ResetRemoveState();
            // Every object is unchecked and re-enabled, and null collections are skipped.
            // UpdateMainObjectButton then re-checks SelectAll, so after a reset only SelectAll is
            // checked and it stays disabled.
            MaskObjects.ForEachNullSafe(x =>
            {
                x.IsChecked = false;
                x.IsEnabled = true;
            });
            UpdateMainObjectButton();
            
            IsMaskObjectsVisible = true;
            RaisePropertyChanged(nameof(MaskObjects));
        }

        /// <summary>
        /// maskingObjects must not be null, because Select is called on it directly.
        /// </summary>
        protected override void OnAiMaskingReceived(IReadOnlyCollection<AIMaskingObject> maskingObjects)
        {
            _longProcessingManager.SetProcessStatus(false, FilterType.BackgroundRemoval);
            // Replaces the whole collection rather than adding to it, so item view models from an
            // earlier preview are dropped.
            MaskObjects = maskingObjects.Select(x => CreateMaskObject(x)).ToObservableCollection();
            UpdateMainObjectButton();
            
            IsMaskObjectsVisible = true;
            RaisePropertyChanged(nameof(MaskObjects));
            // IsRemoveButtonVisible depends on the new collection, so it is raised together with
            // MaskObjects.
            RaisePropertyChanged(nameof(IsRemoveButtonVisible));
            
            base.OnAiMaskingReceived(maskingObjects);
            // Closes the timing started in OnNavigateTo.
            _performanceLogger.WriteLogEnd(TypeName);
        }

        protected override void BackgroundRemoved()
        {
            IsMaskObjectsVisible = false;
            // The count is increased before it is read, so the policy sees a count that includes
            // this removal.
            _commonSettings.IncreaseFeedbackShowCounter(BgRemoval);
            // The pattern `is var counter` always matches and only binds the value. The prompt
            // shows only when IsChineseVersion is false and FeedbackPolicy approves that count.
            IsShowFeedback = !_applicationInfo.IsChineseVersion 
                             && _commonSettings.GetFeedbackShowCounter(BgRemoval) is var counter 
                             && FeedbackPolicy.ShouldShowFeedback(counter);
            
            if (_composerStorage.CurrentImageComposer != null)
            {
                // Detaches the completion handler that RemoveBackground attached.
                _composerStorage.CurrentImageComposer.MaskBackgroundRemoved -= OnBackgroundRemoved;
            }
        }

        protected override void UpdateProperties()
        {
            RaisePropertyChanged(nameof(IsRemoving));
            RaisePropertyChanged(nameof(RemoveButtonText));
        }

        protected override void RemoveBackground()
        {
            base.RemoveBackground();
            // Object buttons are disabled for the duration of removal; ResetTabState re-enables
            // them.
            MaskObjects.ForEachNullSafe(x => x.IsEnabled = false);
            RaisePropertyChanged(nameof(MaskObjects));

            // CurrentImageComposer is used without a null check here, so a composer must exist
            // when removal starts.
            _composerStorage.CurrentImageComposer.RemoveBackgroundForMask();
            _composerStorage.CurrentImageComposer.MaskBackgroundRemoved += OnBackgroundRemoved;
        
            Analytics.Send(AnalyticsEventsEnum.BackgroundRemoval, nameof(BackgroundRemovalType.Remove));
        }

        /// <summary>
        /// Setting MaskObjects to null hides the object list and makes IsRemoveButtonVisible false.
        /// </summary>
        protected override void CleanPreviousResults()
        {
            MaskObjects = null;
            RaisePropertyChanged(nameof(MaskObjects));

            IsMaskObjectsVisible = false;
            base.CleanPreviousResults();
        }

        protected override AnalyticsEventsEnum GetTransparencyAnalyticsEvent()
        {
            return AnalyticsEventsEnum.BackgroundRemovalTransparency;
        }

        protected override AnalyticsEventsEnum GetRefinementAnalyticsEvent()
        {
            return  AnalyticsEventsEnum.BackgroundRemovalRefinement;
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Only MaskingLocalHistoryStepEventArgs carries object lists, keyed by masking type. Other
        /// arguments, or a missing key for this Type, leave actualObjects null and uncheck every
        /// object. For example, if the step holds only a Person object for this Type, just the
        /// Person item is checked, and then SelectAll is re-checked.
        /// </summary>
        private void OnLocalHistoryStepChanged(LocalHistoryStepEventArgs e)
        {
            IReadOnlyList<AIMaskingObject> actualObjects = null;
            (e as MaskingLocalHistoryStepEventArgs)?.MaskingObjects?.TryGetValue(Type, out actualObjects);
            MaskObjects?.ForEachNullSafe(x =>
            {
                x.IsChecked = actualObjects?.Contains(x.MaskingObject) == true;
            });

            UpdateMainObjectButton();
        }

        #endregion
        
        #region Methods
        private BackgroundMaskObjectViewModel CreateMaskObject(AIMaskingObject maskingObject)
        {
            return new BackgroundMaskObjectViewModel(_composerStorage, _instrumentStorage, _uiController,
                _brushHistoryManager, maskingObject);
        }

        private void UpdateMainObjectButton()
        {
            // Finds the SelectAll entry, which acts as the main button; if the list is null or has
            // no such entry, nothing changes.
            var button = MaskObjects?.FirstOrDefault(x => x.MaskingObject == AIMaskingObject.SelectAll);
            if  (button is not null)
            {
                button.IsChecked = true;
                button.IsEnabled = false;
            }
        }

        /// <summary>
        /// The prompt is closed before analytics are sent, so it hides even if sending fails.
        /// </summary>
        private void OnLikeCommandExecute()
        {
            CloseFeedback();
            Analytics.SendToolAnalytics(AnalyticsEventsEnum.BackgroundRemovalFeedbackSelect, nameof(FeedbackType.Like));
        }

        private void OnDislikeCommandExecute()
        {
            CloseFeedback();
            Analytics.SendToolAnalytics(AnalyticsEventsEnum.BackgroundRemovalFeedbackSelect, nameof(FeedbackType.Dislike));
        }

        private void CloseFeedback()
        {
            IsShowFeedback = false;
        }
        #endregion
    }
}
