/*
 * Backs the properties panel for the current layer: an opacity slider, a blend mode menu,
 * flip/rotate and scale controls, and commands that act on the layer's mask. It listens to the
 * image composer storage, the tab notifier, the mask navigator and the extensions manager. On
 * those events it expands or collapses itself and re-reads the layer's blend mode and opacity.
 * Opacity commits and the delete command are recorded with the image operation manager as two
 * delegates, and each delegate first selects its layer through the history navigator.
 * Subscriptions made while expanding are released in StartCollapse, and BeginEditLayerProperties
 * calls are matched by FinishEditLayerProperties calls.
 */
using Common.Brush.ViewModels;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Enums.Analytics;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure;
using Common.Infrastructure.Common.Enums;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Extensions;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer;
using Common.Localizer.Helpers;
using Common.MVVM.ViewModel;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Infrastructure.MenuItems;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar5.UI.DataModels;
using Luminar5.UI.Models.Modes;
using Luminar5.UI.Models.RightPanel.Instruments;
using Luminar5.UI.ViewModels.LeftPanel.Layers;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments
{
    /// <summary>
    /// Instrument for layer properties, opened under NavigationToViewEnum.LayerInstrument. Its Mode
    /// is used when navigating back to it.
    /// </summary>
    public class LayerInstrumentViewModel : InstrumentViewModel
    {
        private readonly LayerInstrumentModel _model;
        private readonly INavigationManager _navigationManager;
        private readonly IEditsManager _editsManager;
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly IMaskNavigator _maskNavigator;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IPerformanceLogger _performanceLogger;
        private readonly IImageOperationManager _historyService;
        private readonly IHistoryNavigator _historyNavigator;
        /// <summary>
        /// Toggled only by InvertFilterMask. It is not re-read from the layer, so it counts the
        /// inversions made through this view model.
        /// </summary>
        private bool _isMaskInverted;
        private InstrumentSliderModel _opacityModel;
        private LayerBlendModeViewModel _blendModeMenu;
        private bool _isManipulationEnabled;
        /// <summary>
        /// Last committed opacity on the 0–100 slider scale. SetOpacity(double) does not update it
        /// during a drag, so at commit time it still holds the value from before the drag and can
        /// be used for undo.
        /// </summary>
        private double _currentOpacity;

        /// <summary>
        /// Value the slider is forced to when it is reset on the base layer.
        /// </summary>
        private const int _baseLayerDefaultOpacity = 100;
        /// <summary>
        /// Converts between the layer's 0–1 opacity and the slider's 0–100 scale: a layer at 0.75
        /// shows as 75, and a slider at 40 stores 0.4f.
        /// </summary>
        private const int _opacityMultiplier = 100;

        private const string _opacityText = "Opacity";

        private DelegateCommand _fillMaskCommand;
        private DelegateCommand _invertMaskCommand;
        private DelegateCommand _clearMaskCommand;
        private DelegateCommand _copyMaskCommand;
        private DelegateCommand _pasteMaskCommand;
        private DelegateCommand<bool?> _showMaskCommand;
        private SubscriptionToken _token;
        private SubscriptionToken _maskChangedToken;

        /// <summary>
        /// Starts as true. The notifier updates it, and it gates auto-expanding, collapsing and
        /// mask navigation.
        /// </summary>
        private bool _isToolsTab;
        /// <summary>
        /// Tab to select on the next expand. StartCollapse resets it to 0, and
        /// NavigateToAllMasksAsync sets it to 2.
        /// </summary>
        private int _currentIndex;

        public override bool IsMaskingVisible => true;
        public override bool IsFilterChanged => true;
        public override bool IsFilterEnabled => true;
        public override bool IsQuickCompareVisible => false;
        public override string AdjustmentsTabHeader => TranslatorExtension.Translate("Properties");
        /// <summary>
        /// True only when the extensions manager exists and reports background removal as
        /// installed. Otherwise a null manager gives false. OnBackgroundRemovalInstalled re-raises
        /// this property.
        /// </summary>
        public override bool IsIndicateProMode => _extensionsManager?.IsBackgroundRemovalInstalled == true;
        public override bool DisplayBackground => false;

        public bool IsManipulationEnabled
        {
            get => _isManipulationEnabled;
            set => SetProperty(ref _isManipulationEnabled, value);
        }
        public override PaintBrushSettingsViewModel PaintSettingsViewModel { get; }

        public bool IsInverted => _isMaskInverted;
        public bool IsNotInverted => !_isMaskInverted;

        public override NavigationToViewEnum MaskMode => NavigationToViewEnum.LayerMaskingVisibility;

        public override bool IsMaskVisible => _model.BrushSettings.IsMaskVisible;

        /// <summary>
        /// Each command is created lazily on first access and then reused. Fill has no CanExecute
        /// predicate, so it stays executable.
        /// </summary>
        public override DelegateCommand FillMaskCommand => _fillMaskCommand ?? (_fillMaskCommand = new DelegateCommand(FillFilterMask));
        /// <summary>
        /// Invert, clear and show/hide can run only when the current layer reports HasMask.
        /// UpdateMaskCommand re-evaluates these three commands.
        /// </summary>
        public override DelegateCommand InvertMaskCommand => _invertMaskCommand ?? (_invertMaskCommand = new DelegateCommand(InvertFilterMask, IsMaskCommandCanExecute));
        public override DelegateCommand ClearMaskCommand => _clearMaskCommand ?? (_clearMaskCommand = new DelegateCommand(ClearFilterMask, IsMaskCommandCanExecute));
        /// <summary>
        /// Copy and paste use predicates that return false, so these commands are never executable.
        /// </summary>
        public override DelegateCommand CopyMaskCommand => _copyMaskCommand ?? (_copyMaskCommand = new DelegateCommand(CopyFilterMask, IsMaskCopyCommandCanExecute));
        public override DelegateCommand PasteMaskCommand => _pasteMaskCommand ?? (_pasteMaskCommand = new DelegateCommand(PasteFilterMask, IsMaskPasteCommandCanExecute));
        public override DelegateCommand<bool?> ShowMaskCommand => _showMaskCommand ?? (_showMaskCommand = new DelegateCommand<bool?>(ShowMask, IsShowHideMaskCommandCanExecute));

        /// <summary>
        /// Keeps the services, then subscribes to layer, composer, mask, tab, properties and
        /// extension events. InitItems runs last because the child view models it builds need the
        /// composer storage, the history service and the history navigator, which are assigned
        /// above.
        /// </summary>
        public LayerInstrumentViewModel(LayerInstrumentModel model,
            IInstrumentCollapser collapser, IEditsManager editsManager,
            IImageComposerStorage imageComposerStorage,
            PaintBrushSettingsViewModel settingsViewModel,
            INavigationManager navigationManager, IEventAggregator eventAggregator,
            ICommonSettings commonSettings,
            IRightPanelStateReporter rightPanelStateReporter,
            IToolsFiltersTabStateNotifier filtersTabStateNotifier,
            IExtensionsManager extensionsManager,
            IRightPanelNavigationModel rightPanelNavigationModel,
            IImageOperationManager historyService,
            IHistoryNavigator historyNavigator,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo,
            IMaskNavigator maskNavigator) : base(NavigationToViewEnum.LayerInstrument, collapser, model, editsManager, commonSettings,
                featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo, true)
        {
            _navigationManager = navigationManager;
            _editsManager = editsManager;

            _model = model;
            _historyService = historyService;
            _historyNavigator = historyNavigator;
            PaintSettingsViewModel = settingsViewModel;

            _imageComposerStorage = imageComposerStorage;
            _maskNavigator = maskNavigator;
            _maskNavigator.NavigateToMaskMode += OnNavigateToMaskModeAsync;
            _imageComposerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
            _imageComposerStorage.ComposerChanged += OnComposerChanged;
            _imageComposerStorage.ComposerReinit += OnComposerReinit;
            _imageComposerStorage.LayerEnabled += OnLayerEnabled;
            _imageComposerStorage.LayerDisabled += OnLayerDisabled;
            _eventAggregator = eventAggregator;
            _rightPanelStateReporter = rightPanelStateReporter;

            _performanceLogger = LoggersFactory.CreatePerformanceLogger();

            filtersTabStateNotifier.TabNavigated += OnTabNavigated;
            _isManipulationEnabled = true;
            _isToolsTab = true;

            _extensionsManager = extensionsManager;
            rightPanelNavigationModel.ShowLayerProperties += OnShowLayerProperties;
            _extensionsManager.BackgroundRemovalInstalled += OnBackgroundRemovalInstalled;

            InitItems();
        }

        /// <summary>
        /// Runs when the selected layer changes. If the panel is expanded, it first closes the
        /// property edit on the previous layer and opens one on the new layer. The tool reaction
        /// follows only when the event asks for it. An enabled layer in Layers mode expands the
        /// panel (on the tools tab), refreshes the values, and hides the mask. A disabled layer
        /// collapses an expanded panel.
        /// </summary>
        private void OnCurrentLayerChanged(CurrentLayerChangedEventArgs e)
        {
            // Fired without awaiting, so it does not wait for the navigation to finish before the
            // later steps run.
            _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.LayerBlendMode);

            ILayerModel currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;

            if (!IsCollapsed)
            {
                _imageComposerStorage?.CurrentImageComposer?.FinishEditLayerProperties(e.PreviousLayer?.Id);
                _imageComposerStorage?.CurrentImageComposer?.BeginEditLayerProperties(currentLayer?.Id);
            }

            // Callers that do not need tool manipulation still get the edit hand-off above, but
            // skip the expansion, the value refresh and the IsManipulationEnabled update.
            if (!e.IsNeedToolManipulation)
            {
                return;
            }

            if (currentLayer != null && currentLayer.IsEnabled && _rightPanelStateReporter.IsCurrentMode(NavigationToViewRightPanelEnum.Layers))
            {
                if (_isToolsTab)
                {
                    if (IsCollapsed)
                    {
                        _ = ExpandAsync();
                    }
                    else
                    {
                        _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.LayerInstrument);
                    }
                }
                InitValues();
                _model.HideMask();
                UpdateMaskCommand();
            }

            // A newly selected disabled layer cannot be edited, so an expanded panel is collapsed.
            if (currentLayer != null && !currentLayer.IsEnabled && !IsCollapsed)
            {
                _ = CollapseAsync();
            }

            SetIsManipulationEnabled();
        }

        private void OnComposerReinit()
        {
            InitValues();
        }

        public override void SetDefaults()
        {

        }

        /// <summary>
        /// Builds the panel contents. Items receives, in this order: the opacity slider, a medium
        /// margin, the blend mode menu, another medium margin, the flip/rotate controls, a heavy
        /// margin, and the scale mode buttons.
        /// </summary>
        private void InitItems()
        {
            _blendModeMenu = new LayerBlendModeViewModel(_imageComposerStorage, _historyService, _historyNavigator);

            LayerFlipRotateViewModel flipRotate = new LayerFlipRotateViewModel(_imageComposerStorage, _historyService, _historyNavigator);

            LayerScaleModeButtonsViewModel scaleModeButtonsViewModel = new LayerScaleModeButtonsViewModel(_imageComposerStorage, _historyService, _historyNavigator);

            // Passes 0, 100 and 50 (0.5 × 100) with the label. SetOpacity writes the value
            // straight to the layer without history. SetOpacityWithAnalytics records an undoable
            // change.
            InstrumentControlDataModel opacityDataModel = new InstrumentControlDataModel(0, _opacityMultiplier, 0.5 * _opacityMultiplier, _opacityText,
                SetOpacity, SetOpacityWithAnalytics);
            _opacityModel = new InstrumentSliderModel(opacityDataModel);
            Items.Add(new SliderViewModel(_opacityModel));
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Medium));
            Items.Add(_blendModeMenu);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Medium));
            Items.Add(flipRotate);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Heavy));
            Items.Add(scaleModeButtonsViewModel);
        }

        /// <summary>
        /// Disables split compare while the panel is open. FinishCollapseAsync re-enables it. The
        /// MaskChanged and ValueReset subscriptions made here are released in StartCollapse.
        /// </summary>
        protected override void StartExpand()
        {
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(false);
            RaisePropertyChanged(nameof(IsMaskingVisible));
            UpdateMaskCommand();
            _maskChangedToken = _eventAggregator.GetEvent<MaskChanged>().Subscribe(OnMaskChanged);
            _opacityModel.ValueReset += OnOpacityValueReset;
            // Restores the tab chosen before expanding. For example, NavigateToAllMasksAsync sets
            // index 2 so the panel opens on that tab.
            CurrentTabIndex = _currentIndex;
            _imageComposerStorage?.CurrentImageComposer?.BeginEditLayerProperties(_imageComposerStorage?.CurrentImageComposer?.CurrentLayer?.Id);
            base.StartExpand();
        }

        /// <summary>
        /// Any mask change marks the current layer as having a mask, so the invert, clear and show
        /// commands can become enabled.
        /// </summary>
        private void OnMaskChanged()
        {
            _imageComposerStorage.CurrentImageComposer?.CurrentLayer?.SetHasMask(true);
            UpdateMaskCommand();
        }

        private void UpdateMaskCommand()
        {
            InvertMaskCommand?.RaiseCanExecuteChanged();
            ClearMaskCommand?.RaiseCanExecuteChanged();
            ShowMaskCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Copies the current layer's blend mode and opacity into the controls. For example, an
        /// opacity of 0.3 sets the slider and _currentOpacity to 30. Nothing changes when there is
        /// no current layer.
        /// </summary>
        private void InitValues()
        {
            ILayerModel currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            if (currentLayer != null)
            {
                IMiplBlendMode blendMode = currentLayer.GetBlendMode();
                _blendModeMenu.SetBlendMode(blendMode);
                _currentOpacity = currentLayer.GetOpacity() * _opacityMultiplier;
                _opacityModel.SetValueModel(_currentOpacity);
            }
        }

        /// <summary>
        /// After expanding, it opens the blend mode module while the background removal flag is
        /// still set, and otherwise opens this instrument's own module. It re-reads the values if
        /// the slider drifted from the committed opacity while collapsed.
        /// </summary>
        protected override void ExpandFinished()
        {
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(false);
            _ = _navigationManager.NavigateToModuleAsync(CommonSettings.Instance.NeedShowAiBgRemoval 
                ? NavigationToViewEnum.LayerBlendMode : Mode);
            SendFilterSelectedAnalytics();

            if (_currentOpacity.IsNotCloseTo(_opacityModel.Value) && _imageComposerStorage.CurrentImageComposer != null)
            {
                InitValues();
            }

            // Subscribed on every expand finish and released in StartCollapse.
            _token = _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Subscribe(OnMaskingUnloaded);
        }

        /// <summary>
        /// Takes a snapshot of the layer's properties before recording, so the second delegate can
        /// bring them back through RestoreLayerProperties. The delegates come in the same order as
        /// in SetOpacityWithAnalytics: the change (reset) first, then its reversal. Nothing is
        /// recorded when there is no layer id.
        /// </summary>
        protected override void DeleteCommandExecute()
        {
            ILayerModel layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            string layerId = layer?.Id;
            string storedLayerPropertiesId = layer?.StoreLayerProperties();
            
            if (!string.IsNullOrEmpty(layerId))
            {
                Func<Task> undoAction = () =>
                {
                    ResetLayer(layerId);
                    return Task.CompletedTask;
                };

                Func<Task> redoAction = () =>
                {
                    RestoreLayerProperties(layerId, storedLayerPropertiesId);
                    return Task.CompletedTask;
                };

                _historyService.RecordAction(undoAction, redoAction);
            }
        }

        /// <summary>
        /// Tab index 0 is reported as the blend label, and any other index is reported as the
        /// properties label.
        /// </summary>
        protected override void CurrentTabChangedExecute()
        {
            AnalyticsEventLabel label = CurrentTabIndex == 0 ? AnalyticsEventLabel.LayerPropertiesBlend :
                AnalyticsEventLabel.LayerPropertiesProperties;
            SendAnalytics(AnalyticsEventsEnum.LayerPropertiesTabSelected, label.GetDescription());
        }

        /// <summary>
        /// Leaves the instrument or mask module for the blend mode module, but only if one of those
        /// modules is current. It then announces the collapse and re-enables split compare, which
        /// StartExpand turned off.
        /// </summary>
        protected override async Task FinishCollapseAsync()
        {
            SetChanged(false);

            if (_navigationManager.IsCurrentModule(Mode) || MaskModesManager.Instance.IsMaskMode(_navigationManager.GetCurrentModule()))
            {
                await _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.LayerBlendMode).FreeContext();
            }

            RaisePropertyChanged(nameof(IsMaskVisible));

            _eventAggregator.GetEvent<FilterCollapsed>().Publish();
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(true);
        }

        /// <summary>
        /// Undoes what StartExpand and ExpandFinished set up. It finishes the layer property edit
        /// and dumps the composer state, drops both event subscriptions and the reset handler, and
        /// resets the tab to 0 for the next expand.
        /// </summary>
        protected override void StartCollapse()
        {
            _model.StartCollapse(_editsManager);
            _imageComposerStorage?.CurrentImageComposer?.FinishEditLayerProperties(_imageComposerStorage?.CurrentImageComposer?.CurrentLayer?.Id);
            _imageComposerStorage?.CurrentImageComposer?.DumpState();
            _eventAggregator.GetEvent<MaskChanged>().Unsubscribe(_maskChangedToken);
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Unsubscribe(_token);
            _opacityModel.ValueReset -= OnOpacityValueReset;
            _currentIndex = 0;
        }

        protected override void RemoveEditCommandExecute()
        {
           
        }

        protected override void QuickCompareCommandExecute(bool? isQuickCompare)
        {
            
        }

        /// <summary>
        /// For the base layer, a slider reset gives full opacity (100). For other layers, the value
        /// from the slider model's own reset is kept.
        /// </summary>
        private void OnOpacityValueReset()
        {
            if (_imageComposerStorage.CurrentImageComposer?.CurrentLayer?.IsBaseLayer == true)
            {
                _opacityModel.SetValueModel(_baseLayerDefaultOpacity);
            }
        }

        /// <summary>
        /// Writes the slider's value straight to the current layer, for example 40 → 0.4f. It does
        /// not record history and leaves _currentOpacity unchanged.
        /// </summary>
        private void SetOpacity(double newOpacity)
        {
            _opacityModel.SetValueModel(newOpacity);
            _imageComposerStorage.CurrentImageComposer?.CurrentLayer
                    .SetOpacity((float)newOpacity / _opacityMultiplier);
        }

        /// <summary>
        /// Records a slider commit as an undoable pair, unless the new value is close to the last
        /// committed one. Example: the committed value is 75 and a drag ends at 40. Then the first
        /// delegate applies 40, and the second applies 75. Both delegates use the layer captured
        /// here.
        /// </summary>
        private void SetOpacityWithAnalytics(double newOpacity)
        {
            ILayerModel layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            double previousOpacity = _currentOpacity;
            if (layer != null && newOpacity.IsNotCloseTo(previousOpacity))
            {
                Func<Task> doAction = () =>
                {
                    SetOpacity(newOpacity, layer.Id);
                    return Task.CompletedTask;
                };

                Func<Task> undoAction = () =>
                {
                    SetOpacity(previousOpacity, layer.Id);
                    return Task.CompletedTask;
                };

                _historyService.RecordAction(doAction, undoAction);
            }
        }

        /// <summary>
        /// Selects the target layer first, so an undo or redo reaches the right layer even if
        /// another layer is now current. It then updates _currentOpacity, the layer, the slider and
        /// the composer state, and sends analytics.
        /// </summary>
        private void SetOpacity(double newOpacity, string layerId)
        {
            _historyNavigator.SelectLayer(layerId);
            _currentOpacity = newOpacity;
            ILayerModel layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            if (layer != null)
            {
                layer.SetOpacity((float)newOpacity / _opacityMultiplier);
                _opacityModel.SetValueModel(newOpacity);
                _imageComposerStorage.CurrentImageComposer?.DumpState();
                SendAnalytics(AnalyticsEventsEnum.LayerPropertiesOpacityChangedByApp, newOpacity);
            }
        }

        /// <summary>
        /// Reacts only when the disabled layer is the current one. On the tools tab, an expanded
        /// panel returns to blend mode and collapses. Errors from the collapse are logged, not
        /// awaited.
        /// </summary>
        private void OnLayerDisabled(string layerId)
        {
            if (_imageComposerStorage.CurrentImageComposer.CurrentLayer?.Id == layerId)
            {
                if (!IsCollapsed && _isToolsTab)
                {
                    _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.LayerBlendMode);
                    CollapseAsync().DontAwaitLogError();
                }

                SetIsManipulationEnabled();
            }
        }

        /// <summary>
        /// The counterpart of OnLayerDisabled: when the current layer is re-enabled, a collapsed
        /// panel expands again, but only on the tools tab.
        /// </summary>
        private void OnLayerEnabled(string layerId)
        {
            if (_imageComposerStorage.CurrentImageComposer.CurrentLayer?.Id == layerId)
            {
                if (IsCollapsed && _isToolsTab)
                {
                    _ = ExpandAsync();
                }

                SetIsManipulationEnabled();
            }
        }

        private void OnComposerChanged(IImageComposer composer)
        {
            SetIsManipulationEnabled();
            InitValues();
        }

        /// <summary>
        /// Manipulation is allowed only when a current layer exists and is enabled. With no
        /// composer or no layer it is false.
        /// </summary>
        private void SetIsManipulationEnabled()
        {
            ILayerModel currentLayer = _imageComposerStorage?.CurrentImageComposer?.CurrentLayer;
            IsManipulationEnabled = currentLayer?.IsEnabled ?? false;
        }

        private void FillFilterMask()
        {
            _model.FillLayerMask();
            SendAnalytics(AnalyticsEventsEnum.LayerUsed, "Fill");
        }

        private void CopyFilterMask()
        {
            _model.CopyLayerMask();
            SendAnalytics(AnalyticsEventsEnum.LayerUsed, "Copy");
        }

        private void PasteFilterMask()
        {
            _model.PasteLayerMask();
            SendAnalytics(AnalyticsEventsEnum.LayerUsed, "Paste");
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the mask is shown or hidden, and IsMaskVisible is
        /// re-raised so bindings read the model's new state.
        /// </summary>
        private void ShowMask(bool? isShowMask)
        {
            if (isShowMask != null)
            {
                _model.ShowHideMask(isShowMask.Value);
                RaisePropertyChanged(nameof(IsMaskVisible));
                string label = isShowMask.Value ? "Show" : "Hide";
                SendAnalytics(AnalyticsEventsEnum.LayerUsed, label);
            }
        }

        private void InvertFilterMask()
        {
            _model.InvertLayerMask();
            _isMaskInverted = !_isMaskInverted;
            RaisePropertyChanged(nameof(IsInverted));
            RaisePropertyChanged(nameof(IsNotInverted));
            SendAnalytics(AnalyticsEventsEnum.LayerUsed, "Invert");
        }

        /// <summary>
        /// Raised when the masking tab unloads. If the panel is still open, navigation returns to
        /// this instrument's own module.
        /// </summary>
        private void OnMaskingUnloaded()
        {
            RaisePropertyChanged(nameof(IsMaskVisible));
            if (!IsCollapsed)
            {
                _ = _navigationManager.NavigateToModuleAsync(Mode);
            }
        }

        /// <summary>
        /// Async void event handler. It records whether the Tools tab is now active, then may jump
        /// to the masks tab.
        /// </summary>
        private async void OnTabNavigated(ButtonType type)
        {
            _isToolsTab = type == ButtonType.Tools;
            await ShowLayerPropertiesAsync();
        }

        private void OnBackgroundRemovalInstalled()
        {
            RaisePropertyChanged(nameof(IsIndicateProMode));
        }

        private async void OnShowLayerProperties()
        {
            await ShowLayerPropertiesAsync();
        }

        /// <summary>
        /// Works as a one-time jump: only on the tools tab and while the background removal flag is
        /// set. The flag is cleared after the panel has moved to the masks tab, and ExpandFinished
        /// also checks it.
        /// </summary>
        private async Task ShowLayerPropertiesAsync()
        {
            if (_isToolsTab && CommonSettings.Instance.NeedShowAiBgRemoval)
            {
                await NavigateToAllMasksAsync();
                CommonSettings.Instance.NeedShowAiBgRemoval = false;
            }
        }

        /// <summary>
        /// Sets tab 2 as the target. A collapsed panel picks it up in StartExpand while expanding.
        /// An open panel switches to it at once.
        /// </summary>
        private async Task NavigateToAllMasksAsync()
        {
            _currentIndex = 2;
            if (IsCollapsed)
            {
                await ExpandAsync();
            }
            else
            {
                CurrentTabIndex = _currentIndex;
            }
        }

        private void ClearFilterMask()
        {
            _model.ClearLayerMask();
            SendAnalytics(AnalyticsEventsEnum.LayerUsed, "Clear");
        }

        /// <summary>
        /// True only when there is a current layer and it reports HasMask. OnMaskChanged sets
        /// HasMask after any mask change.
        /// </summary>
        private bool IsMaskCommandCanExecute()
        {
            ILayerModel currentLayer = _imageComposerStorage?.CurrentImageComposer?.CurrentLayer;
            if (currentLayer == null)
            {
                return false;
            }

            return currentLayer.HasMask;
        }

        private bool IsShowHideMaskCommandCanExecute(bool? isShowMask)
        {
            return IsMaskCommandCanExecute();
        }

        /// <summary>
        /// On the tools tab, this opens the panel on tab 2 and then selects the requested mask view
        /// inside it. Requests from other tabs are ignored.
        /// </summary>
        private async void OnNavigateToMaskModeAsync(NavigationToViewEnum viewMode)
        {
            if (_isToolsTab)
            {
                await NavigateToAllMasksAsync();
                CurrentTabIndex = 2;
                _maskNavigator.SelectMaskTab(viewMode);
            }
        }

        private bool IsMaskCopyCommandCanExecute()
        {
            return false;
        }

        private bool IsMaskPasteCommandCanExecute()
        {
            return false;
        }

        public override ObservableCollection<ICommonMenuItem> GetContextMenu()
        {
            return new ObservableCollection<ICommonMenuItem>();
        }

        private void SendAnalytics(AnalyticsEventsEnum analyticsEvent, object additionalData = null)
        {
            _editsManager.SendAnalyticsEvent(analyticsEvent, additionalData);
        }

        /// <summary>
        /// Used as the first delegate of the delete action. It selects the layer, then briefly
        /// switches to the blend mode module while resetting the properties and re-reading the
        /// controls. After that it goes back to the previous module, hides the mask, and refreshes
        /// the mask commands.
        /// </summary>
        private void ResetLayer(string layerId)
        {
            _historyNavigator.SelectLayer(layerId);
            ILayerModel currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            if (currentLayer != null)
            {
                _performanceLogger?.WriteRenderHighLogStart($"{NameOriginal}::Reset");
                _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.LayerBlendMode);
                currentLayer.ResetLayerProperties();
                SendAnalytics(AnalyticsEventsEnum.LayerPropertiesResetByUser);
                InitValues();
                _ = _navigationManager.NavigateToPreviousModuleAsync();
                _model.HideMask();

                RaisePropertyChanged(nameof(IsMaskVisible));
                _eventAggregator.GetEvent<FilterReset>().Publish();

                UpdateMaskCommand();
            }
        }

        /// <summary>
        /// Used as the second delegate of the delete action. It reapplies the snapshot taken in
        /// DeleteCommandExecute, but only if selecting by id actually made that layer current. The
        /// rest follows the same steps as ResetLayer.
        /// </summary>
        private void RestoreLayerProperties(string layerId, string storedLayerPropertiesId)
        {
            _historyNavigator.SelectLayer(layerId);
            ILayerModel layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            if (layer != null && layer.Id == layerId)
            {
                _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.LayerBlendMode);
                _imageComposerStorage.CurrentImageComposer?.CurrentLayer?.RestoreLayerProperties(storedLayerPropertiesId);
                InitValues();
                _ = _navigationManager.NavigateToPreviousModuleAsync();
                _model.HideMask();

                RaisePropertyChanged(nameof(IsMaskVisible));
                _eventAggregator.GetEvent<FilterReset>().Publish();

                UpdateMaskCommand();
            }
        }
    }
}
