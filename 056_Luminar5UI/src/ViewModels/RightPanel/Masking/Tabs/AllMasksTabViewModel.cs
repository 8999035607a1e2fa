/*
 * Serves as the list of masking tools, with one command per tool that selects that tool's tab view
 * model and asks the tab navigator to show it. Each tab view model is created on first use and
 * then reused, so a tool keeps its state between visits, and the selected one is exposed as
 * CurrentMaskingTab. Entering this view routes the navigation manager to the masking settings or
 * the masking tabs module. It also refreshes the discovery flags and re-raises the visibility of
 * tabs that depend on layer type, licence and installed extensions. Each command also sends an
 * analytics event that names the tool.
 */
using System;
using Common.Brush.ViewModels;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Commands;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.LinearGradient.ViewModels;
using Common.Localizer.Helpers;
using Common.RadialGradient.ViewModels;
using Common.Settings.FeaturesDiscoverability;
using Common.SmartObjectBrush.ViewModels;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar5.UI.ViewModels.RightPanel.Masking;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;
using Prism.Commands;
using Common.Infrastructure.ImageProcessing;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Settings;
using Prism.Events;
using Clr = System.Windows.Input;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class AllMasksTabViewModel : BaseMaskingTabContent
    {
        private readonly MaskingTabNavigator _tabNavigator;
        private readonly INavigationManager _navigationManager;
        private readonly PaintBrushSettingsViewModel _brushSettingsViewModel;
        private readonly RadialSettingsViewModel _radialSettingsViewModel;
        private readonly LinearGradientSettingsViewModel _linearGradientSettingsViewModel;
        private readonly SmartObjectMaskingSettingsViewModel _smartObjectMaskingSettingsViewModel;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IUIController _uiController;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private readonly IExtensionsManager _extensionsManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly ILongProcessingManager _longProcessingManager;
        private readonly IFeaturesDiscoverabilityHelper _featuresDiscoverabilityHelper;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly ICommonSettings _commonSettings;
        private readonly IApplicationInfo _applicationInfo;

        /// <summary>
        /// The tab chosen by the most recent Show command; it is null until one runs, and
        /// CurrentMaskingTab returns it without raising change notification.
        /// </summary>
        private BaseMaskingTabContent _details;
        private DelegateCommand _showBrushCommand;
        private DelegateCommand _showLinearGradientCommand;
        private DelegateCommand _showRadialGradientCommand;
        private DelegateCommand _showColorMaskingCommand;
        private DelegateCommand _showLuminosityCommand;
        private DelegateCommand _showAiMaskingCommand;
        private DelegateCommand _showPortraitBackgroundCommand;
        private DelegateCommand _showBackgroundRemovalCommand;
        private DelegateCommand _showAiSmartSelectionCommand;

        /// <summary>
        /// One cached instance per tool, built by the first run of its command and reused
        /// afterwards.
        /// </summary>
        private BrushTabViewModel _brushTabViewModel;
        private LinearGradientTabViewModel _linearTabViewModel;
        private RadialGradientTabViewModel _radialTabViewModel;
        private LuminosityTabViewModel _luminosityTabViewModel;
        private ColorSelectionTabViewModel _colorMaskingTabViewModel;
        private AiMaskingTabViewModel _aiMaskingTabViewModel;
        private PortraitBackgroundTabViewModel _portraitBackgroundTabViewModel;
        private BackgroundRemovalTabViewModel _backgroundRemovalTabViewModel;
        private AiSmartSelectionTabViewModel _aiSmartSelectionTabViewModel;

        /// <summary>
        /// A null instrument gives false, because null never equals FilterType.MaskingLayer.
        /// </summary>
        private bool IsLayerProperties => _instrumentStorage.CurrentInstrument?.FilterType == FilterType.MaskingLayer;

        public string MaskAiName => "Mask AI".Translate();

        public string BackgroundRemovalAiName => "Background Removal AI".Translate();
        
        public string ObjectSelectAiName => "Object Select AI".Translate();

        public BaseMaskingTabContent CurrentMaskingTab => _details;


        /// <summary>
        /// Each command is created on first read and cached, so every binding receives the same
        /// instance.
        /// </summary>
        public Clr.ICommand ShowBrushCommand =>
            _showBrushCommand ?? (_showBrushCommand = new DelegateCommand(ShowBrushCommandExecute));

        public Clr.ICommand ShowLinearGradientCommand =>
            _showLinearGradientCommand ?? (_showLinearGradientCommand = new DelegateCommand(ShowLinearGradientCommandExecute));

        public Clr.ICommand ShowRadialGradientCommand =>
            _showRadialGradientCommand ?? (_showRadialGradientCommand = new DelegateCommand(ShowRadialGradientCommandExecute));

        public Clr.ICommand ShowLuminosityCommand =>
            _showLuminosityCommand ?? (_showLuminosityCommand = new DelegateCommand(ShowLuminosityCommandExecute));

        public Clr.ICommand ShowColorMaskingCommand =>
            _showColorMaskingCommand ?? (_showColorMaskingCommand = new DelegateCommand(ShowColorMaskingCommandExecute));

        public Clr.ICommand ShowAiMaskingCommand =>
            _showAiMaskingCommand ?? (_showAiMaskingCommand = new DelegateCommand(ShowAiMaskingCommandExecute));
        
        public Clr.ICommand ShowAiSmartSelectionCommand =>
            _showAiSmartSelectionCommand ?? (_showAiSmartSelectionCommand = new DelegateCommand(ShowAiSmartSelectionCommandExecute));

        public Clr.ICommand ShowPortraitBackgroundCommand =>
            _showPortraitBackgroundCommand ?? (_showPortraitBackgroundCommand = new DelegateCommand(ShowPortraitBackgroundCommandExecute));

        public Clr.ICommand ShowBackgroundRemovalCommand =>
            _showBackgroundRemovalCommand ?? (_showBackgroundRemovalCommand = new DelegateCommand(ShowBackgroundRemovalCommandExecute));

        /// <summary>
        /// Needs both a masking layer and a non-Lite licence.
        /// </summary>
        public bool IsPortraitBackgroundTabVisible => IsLayerProperties && !_licenseChecker.IsLiteVersion;

        /// <summary>
        /// Has no layer requirement; it needs the extension and a non-Lite licence.
        /// </summary>
        public bool IsColorSelectionTabVisible => _extensionsManager.IsColorMaskingAvailable && !_licenseChecker.IsLiteVersion;

        /// <summary>
        /// Does not depend on the licence. For example, on a masking layer in the Lite version with
        /// the extension installed, this tab is visible while the portrait background tab is
        /// hidden.
        /// </summary>
        public bool IsBackgroundRemovalTabVisible => IsLayerProperties && _extensionsManager.IsBackgroundRemovalAvailable;

        public AllMasksTabViewModel(
                                    MaskingTabNavigator tabNavigator,
                                    PaintBrushSettingsViewModel brushSettingsViewModel,
                                    RadialSettingsViewModel radialSettingsViewModel,
                                    LinearGradientSettingsViewModel linearGradientSettingsViewModel,
                                    SmartObjectMaskingSettingsViewModel smartObjectMaskingSettingsViewModel,
                                    INavigationManager navigationManager,
                                    IImageComposerStorage composerStorage,
                                    IUIController uiController,
                                    IEventAggregator eventAggregator,
                                    ICurrentInstrumentStorage instrumentStorage,
                                    IBrushHistoryManager brushHistoryManager,
                                    IExtensionsManager extensionsManager,
                                    ILicenseChecker licenseChecker,
                                    IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
                                    IFreemiumFeatureHelper freemiumFeatureHelper,
                                    ILongProcessingManager longProcessingManager,
                                    ICommonSettings commonSettings,
                                    IApplicationInfo applicationInfo)
                        : base(MaskingType.All, navigationManager, composerStorage, instrumentStorage)
        {
            _tabNavigator = tabNavigator;
            _navigationManager = navigationManager;
            _brushSettingsViewModel = brushSettingsViewModel;
            _radialSettingsViewModel = radialSettingsViewModel;
            _linearGradientSettingsViewModel = linearGradientSettingsViewModel;
            _smartObjectMaskingSettingsViewModel = smartObjectMaskingSettingsViewModel;
            _composerStorage = composerStorage;
            _uiController = uiController;
            _eventAggregator = eventAggregator;
            _instrumentStorage = instrumentStorage;
            _brushHistoryManager = brushHistoryManager;
            _extensionsManager = extensionsManager;
            _licenseChecker = licenseChecker;
            _longProcessingManager = longProcessingManager;
            _featuresDiscoverabilityHelper = featuresDiscoverabilityHelper;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _commonSettings = commonSettings;
            _applicationInfo = applicationInfo;
            // Re-raising visibility on install lets the tab appear without navigating to this view
            // again.
            _extensionsManager.BackgroundRemovalInstalled += OnBackgroundRemovalInstalled;
        }

        public override void OnNavigateTo()
        {
            // Routing is skipped when the current module is BrushMasking or None. Otherwise, a
            // changed filter or tools mode leads to MaskingSettings and the base navigation; any
            // other case leads to MaskingTabs without calling base.OnNavigateTo.
            if (!_navigationManager.IsCurrentModule(NavigationToViewEnum.BrushMasking) && !_navigationManager.IsCurrentModule(NavigationToViewEnum.None))
            {
                // A null instrument counts as an unchanged filter.
                if ((_instrumentStorage.CurrentInstrument?.IsFilterChanged() ?? false) || _navigationManager.IsInToolsMode())
                {
                    _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.MaskingSettings);
                    base.OnNavigateTo();
                }
                else
                {
                    _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.MaskingTabs);
                }
            }

            // Discovered is the opposite of IsNew, so a feature the helper still reports as new
            // starts out undiscovered.
            IsBackgroundRemovalDiscovered = !_featuresDiscoverabilityHelper.IsNew(DiscoverableFeatures.BackgroundRemoval);
            IsColorSelectionDiscovered = !_featuresDiscoverabilityHelper.IsNew(DiscoverableFeatures.ColorMasking);

            // These are computed properties with no backing fields, so raising them is the only
            // way for bindings to re-read licence, layer and extension state.
            RaisePropertyChanged(nameof(IsPortraitBackgroundTabVisible));
            RaisePropertyChanged(nameof(IsColorSelectionTabVisible));
            RaisePropertyChanged(nameof(IsBackgroundRemovalTabVisible));
        }

        private bool _isColorSelectionDiscovered;

        public bool IsColorSelectionDiscovered
        {
            get => _isColorSelectionDiscovered;
            private set => SetProperty(ref _isColorSelectionDiscovered, value);
        }

        private bool _isBackgroundRemovalDiscovered;

        public bool IsBackgroundRemovalDiscovered
        {
            get => _isBackgroundRemovalDiscovered;
            private set => SetProperty(ref _isBackgroundRemovalDiscovered, value);
        }

        public void ShowBrushCommandExecute()
        {
            // _details is assigned before Navigate, because Navigate passes _details to the tab
            // navigator.
            _details = _brushTabViewModel ?? (_brushTabViewModel = new BrushTabViewModel(_brushSettingsViewModel, _navigationManager, _composerStorage, _instrumentStorage));
            Navigate();
            SendAnalytics("Brush");
        }

        public void ShowLinearGradientCommandExecute()
        {
            _details = _linearTabViewModel ?? (_linearTabViewModel = new LinearGradientTabViewModel(_linearGradientSettingsViewModel, _navigationManager, _composerStorage, _instrumentStorage));
            Navigate();
            SendAnalytics("Linear Gradient");
        }

        public void ShowRadialGradientCommandExecute()
        {
            _details = _radialTabViewModel ?? (_radialTabViewModel = new RadialGradientTabViewModel(_radialSettingsViewModel, _navigationManager, _composerStorage, _instrumentStorage));
            Navigate();
            SendAnalytics("Radial Gradient");
        }

        public void ShowLuminosityCommandExecute()
        {
            // Unlike the brush and gradient tabs, the luminosity and colour tabs are passed
            // through IOContainer.WithDependencies after they are constructed.
            _details = _luminosityTabViewModel ?? (_luminosityTabViewModel = ApplicationEnvironment.IOContainer.WithDependencies(new LuminosityTabViewModel(_navigationManager, _eventAggregator, _composerStorage, _instrumentStorage, _brushHistoryManager)));
            Navigate();
            SendAnalytics("Luminosity");
        }

        public void ShowColorMaskingCommandExecute()
        {
            _details = _colorMaskingTabViewModel ?? (_colorMaskingTabViewModel = ApplicationEnvironment.IOContainer.WithDependencies(new ColorSelectionTabViewModel(_composerStorage, _navigationManager, _eventAggregator, _instrumentStorage, _brushHistoryManager)));
            Navigate();
            SendAnalytics("Color Selection");

            // MarkAsSeen is called only on the first open while the feature is undiscovered;
            // flipping the local flag first makes later runs skip the call.
            if (!IsColorSelectionDiscovered)
            {
                IsColorSelectionDiscovered = true;
                _featuresDiscoverabilityHelper.MarkAsSeen(DiscoverableFeatures.ColorMasking);
            }
        }

        public void ShowAiMaskingCommandExecute()
        {
            // Because this instance is cached, the brush history subscription made in its
            // constructor is made only once.
            _details = _aiMaskingTabViewModel ?? (_aiMaskingTabViewModel = new AiMaskingTabViewModel(_composerStorage, _navigationManager, _uiController, _eventAggregator, _instrumentStorage, _brushHistoryManager));
            Navigate();
            SendAnalytics("Mask AI");
        }

        private void ShowAiSmartSelectionCommandExecute()
        {
            _details = _aiSmartSelectionTabViewModel ?? (_aiSmartSelectionTabViewModel = new AiSmartSelectionTabViewModel(_smartObjectMaskingSettingsViewModel, _composerStorage, _navigationManager, _eventAggregator, _instrumentStorage));
            Navigate();
            SendAnalytics("Object Select AI");
        }

        private void ShowPortraitBackgroundCommandExecute()
        {
            // Shares the paint brush settings view model with the brush tab.
            _details = _portraitBackgroundTabViewModel ?? (_portraitBackgroundTabViewModel = new PortraitBackgroundTabViewModel(_brushSettingsViewModel, _navigationManager, _uiController, _eventAggregator, _brushHistoryManager, _composerStorage, _instrumentStorage, _freemiumFeatureHelper, _longProcessingManager));
            Navigate();
            SendAnalytics("Portrait Background");
        }

        public void ShowBackgroundRemovalCommandExecute()
        {
            // Besides the brush settings it shares with the brush and portrait tabs, this tab also
            // receives the common settings and the application info.
            _details = _backgroundRemovalTabViewModel ?? (_backgroundRemovalTabViewModel = new BackgroundRemovalTabViewModel(_brushSettingsViewModel, _navigationManager, _uiController, _eventAggregator, _brushHistoryManager, _composerStorage, _instrumentStorage, _freemiumFeatureHelper, _longProcessingManager, _commonSettings, _applicationInfo));
            Navigate();
            SendAnalytics("Background Removal AI");

            if (!IsBackgroundRemovalDiscovered)
            {
                IsBackgroundRemovalDiscovered = true;
                _featuresDiscoverabilityHelper.MarkAsSeen(DiscoverableFeatures.BackgroundRemoval);
            }
        }

        private void Navigate()
        {
            // Always shows whatever _details holds, so each caller must set _details first.
            _tabNavigator.Navigate(_details);
        }

        private void SendAnalytics(string action)
        {
            // No analytics event is sent when there is no current instrument.
            _instrumentStorage.CurrentInstrument?.SendAnalyticsEvent(AnalyticsEventsEnum.MaskingInstrument, action);
        }

        private void OnBackgroundRemovalInstalled()
        {
            RaisePropertyChanged(nameof(IsBackgroundRemovalTabVisible));
        }
    }
}
