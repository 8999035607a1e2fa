/*
 * Runs AI background removal for one masking type and manages what follows it: the
 * transparent-background toggle and brush-based refinement. The remove command checks the freemium
 * quota, marks removal as started, starts a performance log and calls the overridable
 * RemoveBackground. It then records a brush history operation. Derived classes call
 * OnBackgroundRemoved when the result is ready, which ends the processing status and runs the
 * abstract hooks. Expanding refinements switches to the paint mask module with a refinement mode
 * and zero brush softness, and collapsing undoes both. Handlers for composer init and LayerMoved
 * are attached on navigation to the tab and removed on navigation away.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Presets;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.LayersEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interactions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.Filters.ViewModels.Buttons;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public abstract class BaseBackgroundRemovalTabViewModel : BaseAiTabViewModel
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly INavigationManager _navigationManager;
        private readonly IUIController _uiController;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILongProcessingManager _longProcessingManager;
        private readonly IBrushHistoryManager _brushHistoryManager;
        /// <summary>
        /// Chosen once from the masking type at construction and used for every attempts-count read
        /// and quota check in this tab.
        /// </summary>
        private readonly FreemiumFeatures _freemiumFeatures;

        private bool _isRemovingStarted;
        private bool _isRemoved;

        /// <summary>
        /// Backs IsBackgroundTransparentEnabled. It is false while the current layer is the first
        /// one, where transparency is forced on.
        /// </summary>
        private bool _iBackgroundTransparentEnabled;
        private bool _isBackgroundTransparent;
        /// <summary>
        /// The user's last transparency choice for layers other than the first. It starts true, and
        /// UpdateTransparentBackground restores it when the current layer is not the first.
        /// </summary>
        private bool _cacheBackgroundTransparent;
        private bool _isRefinementsExpanded;

        private int _remainingAttemptsCount;
        /// <summary>
        /// Last refinement mode set. When it is None, expanding refinements starts in Transition
        /// instead.
        /// </summary>
        private RefinementMode _currentRefinementMode;
        /// <summary>
        /// Brush softness saved when refinements expand. It is written back on collapse and on
        /// Unload.
        /// </summary>
        private double _previousSoftness;

        private readonly IPerformanceLogger _logger;

        private DelegateCommand _removeBackgroundCommand;
        private DelegateCommand _refinementsExpandedCommand;
        private DelegateCommand _refinementsCollapsedCommand;
        private DelegateCommand<bool?> _backgroundRefinementCommand;
        private SubscriptionToken _layersMovedSubscription;

        /// <summary>
        /// Hooks for derived tabs. UpdateProperties runs when removal starts and again when it
        /// ends. BackgroundRemoved runs after IsRemoved is set. The two analytics events label the
        /// transparency and refinement-mode reports.
        /// </summary>
        protected abstract void BackgroundRemoved();
        protected abstract void UpdateProperties();
        protected abstract AnalyticsEventsEnum GetTransparencyAnalyticsEvent();
        protected abstract AnalyticsEventsEnum GetRefinementAnalyticsEvent();

        public PaintBrushSettingsViewModel PaintSettingsViewModel { get; }

        /// <summary>
        /// Removed wins over removing: if both flags are set, the text is "Removed!". The chosen
        /// text is passed through Translate.
        /// </summary>
        public string RemoveButtonText => (_isRemoved ? "Removed!" : _isRemovingStarted ? "Removing..." : "Remove").Translate();
        /// <summary>
        /// True from the start of a removal until OnBackgroundRemoved sets IsRemoved.
        /// </summary>
        public bool IsRemoving => _isRemovingStarted && !_isRemoved;
        public bool IsFreemium => _freemiumFeatureHelper.IsFreemium;
        /// <summary>
        /// False when there is no current composer.
        /// </summary>
        public bool IsTutorialPhoto => _composerStorage.CurrentImageComposer?.IsImageTutorial ?? false;
        public bool IsExpandedByDefault { get; set; }

        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        public ICommand RemoveBackgroundCommand => _removeBackgroundCommand ??= new DelegateCommand(RemoveBackgroundCommandExecute);
        public DelegateCommand<bool?> BackgroundRefinementCommand => _backgroundRefinementCommand ??= new DelegateCommand<bool?>(BackgroundRefinementCommandExecute);
        public DelegateCommand RefinementsExpandedCommand => _refinementsExpandedCommand ??= new DelegateCommand(RefinementsExpandedCommandExecute);
        public DelegateCommand RefinementsCollapsedCommand => _refinementsCollapsedCommand ??= new DelegateCommand(RefinementsCollapsedCommandExecute);
        public RefinementModeRadioButtonsViewModel RefinementModeButtons { get; }
        public bool IsRemoved
        {
            get => _isRemoved;
            set => SetProperty(ref _isRemoved, value);
        }
        public bool IsBackgroundTransparent
        {
            get => _isBackgroundTransparent;
            set => SetProperty(ref _isBackgroundTransparent, value);
        }
        public bool IsRefinementsExpanded
        {
            get => _isRefinementsExpanded;
            set => SetProperty(ref _isRefinementsExpanded, value);
        }

        public bool IsBackgroundTransparentEnabled
        {
            get => _iBackgroundTransparentEnabled;
            set => SetProperty(ref _iBackgroundTransparentEnabled, value);
        }

        public int RemainingAttemptsCount
        {
            get => _remainingAttemptsCount;
            set => SetProperty(ref _remainingAttemptsCount, value);
        }

        public BaseBackgroundRemovalTabViewModel(MaskingType type,
            PaintBrushSettingsViewModel brushSettingsViewModel,
            IImageComposerStorage composerStorage,
            INavigationManager navigationManager,
            IEventAggregator eventAggregator,
            IBrushHistoryManager brushHistoryManager,
            ICurrentInstrumentStorage instrumentStorage,
            IUIController uiController,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            ILongProcessingManager longProcessingManager)
            : base(type, composerStorage, navigationManager, eventAggregator, instrumentStorage)
        {
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _navigationManager = navigationManager;
            _uiController = uiController;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _eventAggregator = eventAggregator;
            _longProcessingManager = longProcessingManager;
            _brushHistoryManager = brushHistoryManager;

            // Each radio button calls one of the three private setters, and each setter forwards a
            // fixed mode to SetRefinementMode.
            RefinementModeButtons = new RefinementModeRadioButtonsViewModel(
                "Transition".Translate(),
                "Object".Translate(),
                "Background".Translate(),
                SetTransitionMode,
                SetObjectMode,
                SetBackgroundMode);

            PaintSettingsViewModel = brushSettingsViewModel;

            // Transparency starts on, both as the shown state and as the cached choice for
            // non-first layers.
            _isBackgroundTransparent = true;
            _cacheBackgroundTransparent = true;
            _logger = LoggersFactory.CreatePerformanceLogger();
            // Must come before InitFreemiumInfo, which reads the remaining attempts for this
            // feature.
            _freemiumFeatures = GetFreemiumFeaturesByMaskType(type);

            InitFreemiumInfo();
        }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            _composerStorage.ComposerInit += OnComposerInit;
            // The token is kept so that OnNavigateFrom can unsubscribe this exact handler.
            _layersMovedSubscription = _eventAggregator.GetEvent<LayerMoved>().Subscribe(UpdateTransparentBackground);
        }

        public override void OnNavigateFrom()
        {
            base.OnNavigateFrom();
            // Collapsing first restores the brush softness and the refinement mode before the
            // result is discarded.
            if (IsRefinementsExpanded)
            {
                RefinementsCollapsedCommandExecute();
            }

            // A finished removal result is discarded when the user leaves the tab.
            if (IsRemoved)
            {
                CleanPreviousResults();
            }

            _composerStorage.ComposerInit -= OnComposerInit;
            _eventAggregator.GetEvent<LayerMoved>().Unsubscribe(_layersMovedSubscription);
        }

        public override void Unload()
        {
            base.Unload();
            // Captured before CleanPreviousResults, because ResetRemoveState sets
            // IsRefinementsExpanded to false. Without it, the softness zeroed on expand would not
            // be restored.
            bool wasRefinementsExpanded = IsRefinementsExpanded;
            CleanPreviousResults();
            if (wasRefinementsExpanded && PaintSettingsViewModel?.SelectedOption != null)
            {
                PaintSettingsViewModel.SelectedOption.Softness = _previousSoftness;
            }
        }

        protected virtual void RemoveBackground()
        {
            // Marks background removal as a long process. OnBackgroundRemoved clears this status,
            // so overrides call the base method to keep the two calls paired.
            _longProcessingManager.SetProcessStatus(true, FilterType.BackgroundRemoval);
        }

        /// <summary>
        /// Called by derived code when removal has finished. It closes the "BackgroundRemoval" log
        /// entry opened in RemoveBackgroundCommandExecute.
        /// </summary>
        protected void OnBackgroundRemoved()
        {
            _longProcessingManager.SetProcessStatus(false, FilterType.BackgroundRemoval);
            IsRemoved = true;
            UpdateProperties();
            BackgroundRemoved();
            _uiController.RaiseFilterMaskChanged();
            _logger.WriteLogEnd("BackgroundRemoval");
        }

        /// <summary>
        /// Also called from OnNavigateFrom. It does not change IsRefinementsExpanded. The composer
        /// mode is reset and the view returns to RemoveBackground only when the paint mask module
        /// is current.
        /// </summary>
        protected void RefinementsCollapsedCommandExecute()
        {
            if (PaintSettingsViewModel?.SelectedOption != null)
            {
                PaintSettingsViewModel.SelectedOption.Softness = _previousSoftness;
            }

            _instrumentStorage.CurrentInstrument?.BrushSettings.SetRefinementMode(RefinementMode.None);

            if (_navigationManager.IsCurrentModule(NavigationToViewEnum.PaintMask))
            {
                _composerStorage.CurrentImageComposer?.SetRefinementMode(RefinementMode.None);
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.RemoveBackground).DontAwait();
            }
        }

        /// <summary>
        /// Runs on every LayerMoved event and when refinements expand. On the first layer the
        /// toggle is disabled and transparency is forced on. On any other layer the cached user
        /// choice is reapplied.
        /// </summary>
        protected void UpdateTransparentBackground()
        {
            if (IsFirstLayer())
            {
                IsBackgroundTransparentEnabled = false;
                SetTransparentBackground(true);
            }
            else
            {
                IsBackgroundTransparentEnabled = true;
                SetTransparentBackground(_cacheBackgroundTransparent);
            }
        }

        protected override void CleanPreviousResults()
        {
            base.CleanPreviousResults();
            ResetRemoveState();
        }

        /// <summary>
        /// RemoveButtonText is computed from fields, so its change is raised explicitly.
        /// </summary>
        protected void ResetRemoveState()
        {
            IsRefinementsExpanded = false;
            IsRemoved = false;
            _isRemovingStarted = false;
            RaisePropertyChanged(nameof(RemoveButtonText));
        }
        protected override void ResetTabState()
        {
            CleanPreviousResults();
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.RemoveBackground).DontAwait();
        }

        private void BackgroundRefinementCommandExecute(bool? isBackgroundRefinementEnabled)
        {
            // A null value from the toggle is ignored.
            if (isBackgroundRefinementEnabled == null)
            {
                return;
            }

            // isTransition ends up equal to the argument: true for true, false for false.
            bool isTransition = true;

            if (!isBackgroundRefinementEnabled.Value)
            {
                isTransition = false;
            }

            SetTransparentBackground(isTransition);

            // The choice is cached and reported only for non-first layers. On the first layer
            // UpdateTransparentBackground forces transparency on anyway.
            if (!IsFirstLayer())
            {
                _cacheBackgroundTransparent = isTransition;
                _instrumentStorage.CurrentInstrument?.SendAnalyticsEvent(GetTransparencyAnalyticsEvent(), isTransition ? "Yes" : "No");
            }
        }

        /// <summary>
        /// Returns true when there is no composer or no current layer, and also when the current
        /// layer sits at index 0. An index of -1 (layer not found) counts as not first.
        /// </summary>
        private bool IsFirstLayer()
        {
            bool isFirstLayer = true;
            ILayerModel? currentLayer = _composerStorage.CurrentImageComposer?.CurrentLayer;

            if (currentLayer != null)
            {
                IList<ILayerModel> layers = _composerStorage.CurrentImageComposer!.GetLayers().ToList();
                int index = layers.IndexOf(currentLayer);

                if (index != 0)
                {
                    isFirstLayer = false;
                }
            }

            return isFirstLayer;
        }

        private void RefinementsExpandedCommandExecute()
        {
            // Example: a stored mode of None gives Transition, while a stored mode of Object stays
            // Object. The radio buttons are updated first so the view matches the mode that is
            // applied.
            RefinementMode refinementModeToSet = _currentRefinementMode == RefinementMode.None ? RefinementMode.Transition : _currentRefinementMode;
            RefinementModeButtons.SetRefinementMode(refinementModeToSet);
            SetRefinementMode(refinementModeToSet);
            UpdateTransparentBackground();
            // The navigation is started without being awaited. Softness is saved and zeroed right
            // after, while the module switch may still be in progress.
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.PaintMask).DontAwait();
            _previousSoftness = PaintSettingsViewModel.SelectedOption.Softness;
            PaintSettingsViewModel.SelectedOption.Softness = 0;
        }

        private void RemoveBackgroundCommandExecute()
        {
            // The composer check comes first, and CanRemove changes the attempts count when it
            // allows removal. So with no composer, the && short-circuit keeps an attempt from
            // being used.
            if (_composerStorage.CurrentImageComposer != null && CanRemove(_freemiumFeatures))
            {
                _isRemovingStarted = true;
                UpdateProperties();
                _logger.WriteLogStart("BackgroundRemoval", false);
                RemoveBackground();
                // The history operation is added when removal starts, not when OnBackgroundRemoved
                // runs.
                _brushHistoryManager.AddOperation(MaskingType.BackgroundRemoval);
            }
            else
            {
                // A refused removal (no composer or no attempts left) leaves the tab in the
                // not-removed state.
                IsRemoved = false;
            }
        }

        private void SetBackgroundMode()
        {
            SetRefinementMode(RefinementMode.Background);
        }

        private void SetObjectMode()
        {
            SetRefinementMode(RefinementMode.Object);
        }

        private void SetTransitionMode()
        {
            SetRefinementMode(RefinementMode.Transition);
        }

        /// <summary>
        /// The mode is stored for the next expand and then applied to the instrument's brush and
        /// the composer. An analytics event is sent with the mode name.
        /// </summary>
        private void SetRefinementMode(RefinementMode refinementMode)
        {
            _currentRefinementMode = refinementMode;
            _instrumentStorage.CurrentInstrument?.BrushSettings.SetRefinementMode(refinementMode);
            _composerStorage.CurrentImageComposer?.SetRefinementMode(refinementMode);
            _instrumentStorage.CurrentInstrument?.SendAnalyticsEvent(GetRefinementAnalyticsEvent(), refinementMode.ToString());
        }

        /// <summary>
        /// Keeps the bound property and the composer's background in step. With no composer, only
        /// the property changes.
        /// </summary>
        private void SetTransparentBackground(bool isTransparent)
        {
            IsBackgroundTransparent = isTransparent;
            _composerStorage.CurrentImageComposer?.SetTransparentBackground(isTransparent);
        }

        /// <summary>
        /// These handlers are attached at construction, not on navigation, so quota updates reach
        /// the tab even while it is not shown.
        /// </summary>
        private void InitFreemiumInfo()
        {
            _freemiumFeatureHelper.AttemptsCountChanged += OnAttemptsCountChanged;
            _freemiumFeatureHelper.UpdateFreemiumInfoForUser += OnUpdateFreemiumInfoForUser;
            RaisePropertyChanged(nameof(IsFreemium));
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(_freemiumFeatures);
        }

        private void OnUpdateFreemiumInfoForUser()
        {
            RaisePropertyChanged(nameof(IsFreemium));
            RaisePropertyChanged(nameof(IsTutorialPhoto));
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(_freemiumFeatures);
        }

        private void OnComposerInit(bool isRaw)
        {
            RaisePropertyChanged(nameof(IsTutorialPhoto));
        }

        /// <summary>
        /// Counts for other features are ignored. Example: a SkyReplacement change does not update
        /// a BackgroundRemoval tab.
        /// </summary>
        private void OnAttemptsCountChanged(FreemiumFeatures freemiumFeatures)
        {
            if (freemiumFeatures == _freemiumFeatures)
            {
                RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(freemiumFeatures);
            }
        }
        /// <summary>
        /// Only SkyReplacement and BackgroundRemoval map to a quota feature. Any other masking type
        /// gives None.
        /// </summary>
        private FreemiumFeatures GetFreemiumFeaturesByMaskType(MaskingType maskingType)
        {
            FreemiumFeatures freemiumFeatures;

            switch (maskingType)
            {
                case MaskingType.SkyReplacement:
                    freemiumFeatures = FreemiumFeatures.SkyReplacement;
                    break;
                case MaskingType.BackgroundRemoval:
                    freemiumFeatures = FreemiumFeatures.BackgroundRemoval;
                    break;
                default:
                    freemiumFeatures = FreemiumFeatures.None;
                    break;
            }

            return freemiumFeatures;
        }

        /// <summary>
        /// Non-freemium users and tutorial photos are always allowed, and no attempt is counted. A
        /// freemium user with 0 or fewer attempts sees the upgrade prompt and is refused. Otherwise
        /// ChangeAttemptsCount is called for the feature, so with 1 attempt left the removal goes
        /// ahead and the count is changed.
        /// </summary>
        private bool CanRemove(FreemiumFeatures freemiumFeatures)
        {
            bool canRemove = true;
            if (_freemiumFeatureHelper.IsFreemium && !IsTutorialPhoto)
            {
                if (_freemiumFeatureHelper.GetRemainingAttemptsCount(freemiumFeatures) <= 0)
                {
                    _freemiumFeatureHelper.ShowUpgrade();
                    canRemove = false;
                }
                else
                {
                    _freemiumFeatureHelper.ChangeAttemptsCount(freemiumFeatures);
                }
            }

            return canRemove;
        }
    }
}
