/*
 * Binds the main window's content regions (central view, stripe, left and right panels, web view)
 * to the navigation models and the main content model, and keeps the panel visibility flags in
 * step with navigation and model events. It also shows the recovery dialogs when an image fails to
 * load or process, and drives the one-time rating prompt, the lost-image and lost-folder banners,
 * the library tab choice and the feedback prompt. The constructor stores dependencies and attaches
 * to window-argument and catalog events. Init must then run to attach the model and navigation
 * handlers and to create the search, onboarding, mobile settings and tutorial view models. After a
 * catalog switch, the handlers for the current node and current image are detached from the old
 * container and attached to the new one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Files.Enums;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.MainContent;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Search.ViewModels;
using Luminar.UI.Enums;
using Luminar.UI.ViewModels.BottomPanel;
using Luminar.UI.ViewModels.LuminarMobile;
using Luminar.UI.ViewModels.Plugin.Extensions;
using Luminar.UI.ViewModels.VersionOnboarding;
using Luminar.UI.Views;
using Luminar5.Common.Hand;
using Luminar5.EducationCenter.ViewModels;
using Prism.Commands;
using Prism.Events;
using EventArgs = Common.Infrastructure.Events.EventArgs.EventArgs;
using PluginExtensionType = Common.Infrastructure.Enums.Plugin.ExtensionType;

namespace Luminar.UI.ViewModels.MainContent
{
    /// <summary>
    /// Derived view models add no members here; every view flag is a settable property with change
    /// notification, or a computed property that is raised by hand when its inputs change.
    /// </summary>
    public abstract class BaseMainContentViewModel : ObservableItem
    {
        /// <summary>
        /// Position of the cloud entry in the library tab selector; any other index opens the local
        /// catalog recorded in the state settings.
        /// </summary>
        private const int CloudTabIndex = 1;
        /// <summary>
        /// Source of the panel-visibility, image-load and failure events handled below, and the
        /// target of the argument-handling and history-removal calls.
        /// </summary>
        private readonly BaseMainContentModel _model;

        private readonly INavigationModel _navigationModel;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly ISearchManager _searchManager;
        private readonly ISmartSearchModel _smartSearch;
        private readonly IPluginHelper _pluginHelper;
        private readonly ITutorialService _tutorialService;
        private readonly ILayersPanelNavigationModel _layersPanelNavigationModel;
        private readonly IEventAggregator _eventAggregator;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly IInstallerSettings _installerSettings;
        private readonly IImageComposerStorage _imageComposerCreator;

        private ITopToolbarViewModel _topToolbarViewModel;
        private SearchViewModel _searchViewModel;

        private object _currentView;
        private readonly MainContainer _mainContainer;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IInstrumentCollapser _instrumentCollapser;
        /// <summary>
        /// These three command managers are taken from the global DAM command mediator in the
        /// constructor, not injected.
        /// </summary>
        private readonly AttributesCommandManager _attributesCommands;
        private readonly NodeCommandManager _nodeCommands;
        private readonly DAMFilesCommandManager _filesCommands;
        private readonly IVersionOnboardingExecutor _versionOnboardingExecutor;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDAMStateSettings _stateSettings;
        private IView _rightPanelCurrentView;
        private IView _leftPanelCurrentView;
        private IView _webView;
        private bool _isToolBarShow;
        /// <summary>
        /// Typed as object because it is whatever data context the navigation model announces for
        /// the stripe.
        /// </summary>
        private object _stripeViewModel;
        private TutorialViewModel _tutorialViewModel;
        private ImageSettingsViewModel _imageSettingsViewModel;
        private AdjustmentsProgressViewModel _adjustmentsProgressViewModel;
        private ProcessingStatusViewModel _processingStatusViewModel;
        private bool _stripePanelIsVisible;
        private bool _rightPanelIsVisible;
        private bool _catalogPanelIsVisible;
        private bool _bottomPanelIsVisible;
        private bool _layersPanelIsVisible;
        private bool _libraryRightPanelVisible;
        private bool _isCanShowAIAssistant;
        private bool _isLibraryRightPanelAnimated;
        private bool _isManipulationEnabled;
        private bool _isPluginMode;
        private bool _isPluginExtensionMode;
        private INavigationLogger _navigationLogger;
        private IPerformanceLogger _performanceLogger;
        private PluginExtensionViewModel _pluginExtensionViewModel;
        private VersionOnboardingViewModel _versionOnboardingViewModel;
        private LuminarMobileSettingsViewModel _luminarMobileSettingsViewModel;
        /// <summary>
        /// Mirrors a bindable flag; nothing in this class sets it apart from the property itself.
        /// </summary>
        private bool _isOnboardingVisible;
        private int _rating;
        private bool _isNpsVisible;
        private bool _isNpsThankYouVisible;
        private DelegateCommand<int?> _setRatingCommand;
        private DelegateCommand _npsCloseCommand;
        private DelegateCommand _locateFolderCommand;
        private DelegateCommand _libraryTabChangedCommand;
        private DelegateCommand _likeCommand;
        private DelegateCommand _dislikeCommand;
        /// <summary>
        /// Filled from the API call in Init and cleared the first time the rating prompt is shown,
        /// so the prompt appears at most once per instance.
        /// </summary>
        private bool _isShouldDisplayNps;
        private bool _isAnimationVisible;
        /// <summary>
        /// Set by the first TryToShowNews call; the news event is published only on later calls.
        /// </summary>
        private bool _isReadyToShowNews;
        private bool _isLostImage;
        private bool _isLostFolder;
        private int _selectedLibraryTabIndex;
        private bool _isShowFeedback;
        /// <summary>
        /// Marks a feedback prompt received outside the Edit module; it stays set until
        /// CleanFeedbackInfo runs, so each module change decides again whether to show it.
        /// </summary>
        private bool _needShowFeedback;
        private string _feedbackImageName;
        private string _featureName;
        private bool _popupClosedAutomatically;
        private IAiAssistantViewModel _aiAssistantViewModel;
        /// <summary>
        /// Lets OnLibraryRightPanelVisibilityChanged override the first non-animated request once.
        /// </summary>
        private bool _isFirstTimeAnimationDisabled = true;

        /// <summary>
        /// These three have no backing field; IsImageAttributesVisible is raised in
        /// OnImageLoadStateChanged and OnCurrentNodeChanged, and IsPresets and IsLibrary are raised
        /// in OnRightPanelCurrentViewChanged.
        /// </summary>
        public bool IsImageAttributesVisible => GetIsImageAttributesVisible();
        public bool IsPresets => IsInPresets();
        public bool IsLibrary => IsInLibrary();
        /// <summary>
        /// Compares before raising PropertyChanged; SetRatingExecute does not write to this
        /// property.
        /// </summary>
        public int Rating
        {
            get => _rating;
            set
            {
                if (_rating != value)
                {
                    _rating = value;
                    RaisePropertyChanged();
                }
            }
        }

        public object CurrentView
        {
            get => _currentView;
            set => SetProperty(ref _currentView, value);
        }

        public IView RightPanelCurrentView
        {
            get => _rightPanelCurrentView;
            set => SetProperty(ref _rightPanelCurrentView, value);
        }

        public IView LeftPanelCurrentView
        {
            get => _leftPanelCurrentView;
            set => SetProperty(ref _leftPanelCurrentView, value);
        }

        /// <summary>
        /// The new view is stored first, then the old one gets OnNavigateFrom, and the new one's
        /// OnNavigateToAsync starts without being awaited, with errors logged. Assigning the same
        /// reference returns early, so no navigation callbacks repeat. Assigning null only
        /// navigates away from the old view.
        /// </summary>
        public IView WebView
        {
            get => _webView;
            set
            {
                if (_webView == value)
                {
                    return;
                }

                var oldView = _webView;
                SetProperty(ref _webView, value);
                oldView?.OnNavigateFrom();
                if (value != null)
                {
                    value.OnNavigateToAsync().DontAwaitLogError();
                }
            }
        }

        public object StripeViewModel
        {
            get => _stripeViewModel;
            set => SetProperty(ref _stripeViewModel, value);
        }

        public ImageSettingsViewModel ImageSettingsViewModel
        {
            get => _imageSettingsViewModel;
            set => SetProperty(ref _imageSettingsViewModel, value);
        }

        public AdjustmentsProgressViewModel AdjustmentsProgressViewModel
        {
            get => _adjustmentsProgressViewModel;
            set => SetProperty(ref _adjustmentsProgressViewModel, value);
        }

        public ProcessingStatusViewModel ProcessingStatusViewModel
        {
            get => _processingStatusViewModel;
            set => SetProperty(ref _processingStatusViewModel, value);
        }

        public PluginExtensionViewModel PluginExtensionViewModel
        {
            get => _pluginExtensionViewModel;
            set => SetProperty(ref _pluginExtensionViewModel, value);
        }

        public VersionOnboardingViewModel VersionOnboardingViewModel
        {
            get => _versionOnboardingViewModel;
            set => SetProperty(ref _versionOnboardingViewModel, value);
        }

        public LuminarMobileSettingsViewModel LuminarMobileSettingsViewModel
        {
            get => _luminarMobileSettingsViewModel;
            set => SetProperty(ref _luminarMobileSettingsViewModel, value);
        }

        /// <summary>
        /// Commands are created on first access and cached in their fields.
        /// </summary>
        public DelegateCommand<int?> SetRatingCommand => _setRatingCommand
            ?? (_setRatingCommand = new DelegateCommand<int?>(SetRatingExecute));

        public bool IsNpsVisible
        {
            get => _isNpsVisible;
            set => SetProperty(ref _isNpsVisible, value);
        }

        public DelegateCommand NpsCloseCommand => _npsCloseCommand ?? (_npsCloseCommand = new DelegateCommand(NpsCloseCommandExecute));

        public bool IsLostImage
        {
            get => _isLostImage;
            set => SetProperty(ref _isLostImage, value);
        }

        /// <summary>
        /// Unlike the cached commands, this one and DeleteFromLostEditsCommand wrap the mediator
        /// command again on every read.
        /// </summary>
        public DelegateCommand LocateImageWithFolderCommand => _attributesCommands.LocateImageWithNewFolder.ToDelegateCommand();

        public DelegateCommand LocateFolderCommand => _locateFolderCommand ?? (_locateFolderCommand = new DelegateCommand(LocateFolderCommandExecute));

        public DelegateCommand DeleteFromLostEditsCommand => _attributesCommands.DeleteFromLostEdits.ToDelegateCommand();

        public bool IsLostFolder
        {
            get => _isLostFolder;
            set => SetProperty(ref _isLostFolder, value);
        }

        public bool IsNpsThankYouVisible
        {
            get => _isNpsThankYouVisible;
            set => SetProperty(ref _isNpsThankYouVisible, value);
        }

        public TutorialViewModel TutorialViewModel
        {
            get => _tutorialViewModel;
            set => SetProperty(ref _tutorialViewModel, value);
        }

        public DelegateCommand LibraryTabChangedCommand => _libraryTabChangedCommand ?? (_libraryTabChangedCommand = new DelegateCommand(LibraryTabChangedCommandExecute));

        public bool StripePanelIsVisible
        {
            get => _stripePanelIsVisible;
            set => SetProperty(ref _stripePanelIsVisible, value);
        }

        public bool RightPanelIsVisible
        {
            get => _rightPanelIsVisible;
            set => SetProperty(ref _rightPanelIsVisible, value);
        }

        public bool CatalogPanelIsVisible
        {
            get => _catalogPanelIsVisible;
            set => SetProperty(ref _catalogPanelIsVisible, value);
        }

        public bool BottomPanelIsVisible
        {
            get => _bottomPanelIsVisible;
            set => SetProperty(ref _bottomPanelIsVisible, value);
        }

        public bool LayersPanelIsVisible
        {
            get => _layersPanelIsVisible;
            set => SetProperty(ref _layersPanelIsVisible, value);
        }

        public bool LibraryRightPanelVisible
        {
            get => _libraryRightPanelVisible;
            set => SetProperty(ref _libraryRightPanelVisible, value);
        }

        public bool IsCanShowAIAssistant
        {
            get => _isCanShowAIAssistant;
            set => SetProperty(ref _isCanShowAIAssistant, value);
        }

        public bool IsLibraryRightPanelAnimated
        {
            get => _isLibraryRightPanelAnimated;
            set => SetProperty(ref _isLibraryRightPanelAnimated, value);
        }

        public bool IsPluginExtensionMode
        {
            get => _isPluginExtensionMode;
            set => SetProperty(ref _isPluginExtensionMode, value);
        }

        public bool IsPluginMode
        {
            get => _isPluginMode;
            set => SetProperty(ref _isPluginMode, value);
        }

        public bool IsToolBarShow
        {
            get => _isToolBarShow;
            set => SetProperty(ref _isToolBarShow, value);
        }

        public bool IsManipulationEnabled
        {
            get => _isManipulationEnabled;
            set => SetProperty(ref _isManipulationEnabled, value);
        }

        public bool IsOnboardingVisible
        {
            get => _isOnboardingVisible;
            set => SetProperty(ref _isOnboardingVisible, value);
        }

        public bool IsAnimationVisible
        {
            get => _isAnimationVisible;
            set => SetProperty(ref _isAnimationVisible, value);
        }

        public bool IsShowOnboardingInLaunch { get; set; }

        public ITopToolbarViewModel TopToolbarViewModel { get => _topToolbarViewModel; set => SetProperty(ref _topToolbarViewModel, value); }

        public SearchViewModel SearchViewModel { get => _searchViewModel; set => SetProperty(ref _searchViewModel, value); }

        public int SelectedLibraryTabIndex
        {
            get => _selectedLibraryTabIndex;
            set => SetProperty(ref _selectedLibraryTabIndex, value);
        }

        public bool IsShowFeedback
        {
            get => _isShowFeedback;
            set => SetProperty(ref _isShowFeedback, value);
        }

        /// <summary>
        /// Setting true also clears the stored feedback state and hides the prompt; setting false
        /// only stores the value.
        /// </summary>
        public bool PopupClosedAutomatically
        {
            get => _popupClosedAutomatically;
            set
            {
                SetProperty(ref _popupClosedAutomatically, value);
                if (_popupClosedAutomatically)
                {
                    CleanFeedbackInfo();
                }
            }
        }
        public IAiAssistantViewModel AiAssistantViewModel { get => _aiAssistantViewModel; set => SetProperty(ref _aiAssistantViewModel, value); }

        public DelegateCommand DislikeCommand => _dislikeCommand ?? (_dislikeCommand = new DelegateCommand(DislikeCommandExecute));

        public DelegateCommand LikeCommand => _likeCommand ?? (_likeCommand = new DelegateCommand(LikeCommandExecute));

        /// <summary>
        /// Stores the dependencies, pulls the attributes, node and file command managers from the
        /// mediator, and attaches to window arguments and catalog changes. It attaches to the
        /// current container if one exists. It does not attach to the model or navigation events;
        /// Init does that.
        /// </summary>
        protected BaseMainContentViewModel(BaseMainContentModel model, INavigationModel navigationModel,
            ITopToolbarViewModel topToolbarViewModel, ImageSettingsViewModel imageSettingsViewModel,
            AdjustmentsProgressViewModel adjustmentsProgressViewModel,
            ProcessingStatusViewModel processingStatusViewModel,
            IRightPanelNavigationModel rightPanelNavigationModel,
            ILayersPanelNavigationModel layersPanelNavigationModel,
            ISearchManager searchManager,
            ISmartSearchModel smartSearch, ITutorialService tutorialService, IPluginHelper pluginHelper,
            IWindowHelper windowHelper, IEventAggregator eventAggregator, EvderiaAPIHelper evderiaAPIHelper,
            IInstallerSettings installerSettings,
            IImageComposerStorage imageComposerCreator,
            PluginExtensionViewModel pluginExtensionViewModel,
            IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker,
            MainContainer mainContainer,
            IApplicationInfo applicationInfo,
            IVersionOnboardingExecutor versionOnboardingExecutor, IInstrumentCollapser instrumentCollapser, IDAMStateSettings stateSettings, IAiAssistantViewModel assistantViewModel)
        {
            _eventAggregator = eventAggregator;
            _evderiaAPIHelper = evderiaAPIHelper;
            _installerSettings = installerSettings;
            _model = model;
            _navigationModel = navigationModel;
            TopToolbarViewModel = topToolbarViewModel;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _layersPanelNavigationModel = layersPanelNavigationModel;
            _imageComposerCreator = imageComposerCreator;

            _searchManager = searchManager;
            _smartSearch = smartSearch;
            _pluginHelper = pluginHelper;

            _tutorialService = tutorialService;
            _pluginExtensionViewModel = pluginExtensionViewModel;

            _mainContainer = mainContainer;
            _licenseChecker = licenseChecker;
            _extensionsManager = extensionsManager;
            _instrumentCollapser = instrumentCollapser;
            // Set through the property so bindings see it; Init later refreshes the plain field
            // without notification.
            IsPluginMode = pluginHelper.IsPluginMode;

            _versionOnboardingExecutor = versionOnboardingExecutor;
            _applicationInfo = applicationInfo;
            _stateSettings = stateSettings;

            ImageSettingsViewModel = imageSettingsViewModel;
            AdjustmentsProgressViewModel = adjustmentsProgressViewModel;
            ProcessingStatusViewModel = processingStatusViewModel;
            AiAssistantViewModel = assistantViewModel;

            var damMediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            _attributesCommands = damMediator.AttributesCommands;
            _nodeCommands = damMediator.NodeCommands;
            _filesCommands = damMediator.DamFilesCommands;

            // Arguments delivered to the running window are routed to CheckAppArgs, which ignores
            // them in plugin mode.
            windowHelper.ArgumentsReceived += CheckAppArgs;

            _mainContainer.CatalogChanged += OnCatalogChanged;
            _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
            // SubscribeContainerEvents zeroes SelectedLibraryTabIndex when a container exists, so
            // the persisted tab index has to be restored after it, not before.
            SubscribeContainerEvents();

            SelectedLibraryTabIndex = _stateSettings.SelectedLibraryTabIndex;
        }

        /// <summary>
        /// Must be called once after construction. The await on the rating-prompt query means the
        /// search, version onboarding, mobile settings and tutorial view models are created only
        /// after that call completes; until then they are null, which is why
        /// VersionOnboardingViewModel is null-checked elsewhere.
        /// </summary>
        public async Task Init()
        {
            _model.RightPanelVisibilityChanged += OnRightPanelVisibilityChanged;
            _model.StripePanelVisibilityChanged += OnStripePanelVisibilityChanged;
            _model.ImageAttributesPanelVisibilityChanged += OnImageAttributesPanelVisibilityChanged;
            _model.LibraryRightPanelVisibilityChanged += OnLibraryRightPanelVisibilityChanged;
            _model.ImageLoadStateChanged += OnImageLoadStateChanged;
            _model.ImageProcessingOperationFailed += OnImageProcessingOperationFailed;
            _model.HistoryLoadFailed += OnImageProcessingOperationFailed;
            _model.ImageLoadFailed += OnImageLoadFailed;

            // Attached before InitViewModels, which announces the gallery strip's view model.
            _navigationModel.CurrentViewChanged += OnCurrentViewChanged;
            _navigationModel.CurrentStripeViewModelChanged += OnCurrentStripeViewModelChanged;
            _navigationModel.WebViewChanged += OnWebViewChanged;
            _navigationModel.InitViewModels();

            // ThreadOption.UIThread makes Prism invoke these handlers on the UI thread, so they
            // can set bound properties directly.
            _eventAggregator.GetEvent<Common.Infrastructure.Events.Navigation.NavigationToModuleRightPanelEvent>().Subscribe(OnRightPanelModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<Common.Infrastructure.Events.Navigation.NavigationToModuleEvent>().Subscribe(OnModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<PluginExtensionVisibilityChanged>().Subscribe(OnPluginExtensionVisibilityChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShowFeedback>().Subscribe(OnShowFeedback, ThreadOption.UIThread);

            _layersPanelNavigationModel.CurrentViewChanged += OnLeftPanelCurrentViewChanged;
            _rightPanelNavigationModel.CurrentViewChanged += OnRightPanelCurrentViewChanged;

            // Written to the field directly, so no PropertyChanged is raised for IsPluginMode
            // here.
            _isPluginMode = _pluginHelper.IsPluginMode;
            _navigationLogger = LoggersFactory.CreateNavigationLogger();
            _performanceLogger = LoggersFactory.CreatePerformanceLogger();

            // The result only arms the one-time prompt; ShowHideNps decides when it actually
            // appears.
            bool isShouldDisplayNps = await _evderiaAPIHelper.GetShowNps();
            _isShouldDisplayNps = isShouldDisplayNps;
            SearchViewModel = new SearchViewModel(_searchManager, _smartSearch, _extensionsManager,
                _licenseChecker, _eventAggregator
            );

            VersionOnboardingViewModel = new VersionOnboardingViewModel(_eventAggregator, _licenseChecker, _applicationInfo, _versionOnboardingExecutor, _extensionsManager, _instrumentCollapser);
            LuminarMobileSettingsViewModel = new LuminarMobileSettingsViewModel(_mainContainer, _eventAggregator);

            InitTutorial();
        }

        /// <summary>
        /// Presets and Slides hide the bottom panel, and every other module keeps its current
        /// value. The AI assistant is allowed everywhere except those two. An onboarding deferred
        /// to launch is shown on the first entry to Slides, and a pending feedback prompt is shown
        /// in any module but Slides.
        /// </summary>
        private void OnModuleChanged(NavigationToViewEnum view)
        {
            BottomPanelIsVisible = view switch
            {
                NavigationToViewEnum.Presets => false,
                NavigationToViewEnum.Slides => false,
                _ => BottomPanelIsVisible
            };
            IsCanShowAIAssistant = view switch
            {
                NavigationToViewEnum.Presets => false,
                NavigationToViewEnum.Slides => false,
                _ => true
            };
            if (view == NavigationToViewEnum.Slides && IsShowOnboardingInLaunch)
            {
                IsShowOnboardingInLaunch = false;
                ShowOnboarding();
            }

            if (_needShowFeedback)
            {
                bool isShowFeedback = view != NavigationToViewEnum.Slides;
                ShowFeedback(isShowFeedback);
            }
        }

        /// <summary>
        /// Edit shows the bottom panel, hides the library side panel and may show the rating
        /// prompt. Presets hides only the library side panel. Library tries the rating prompt with
        /// false, which leaves it unchanged. Any switch also hides a version onboarding in progress
        /// and re-checks a pending feedback prompt.
        /// </summary>
        private void OnRightPanelModuleChanged(NavigationToViewRightPanelEnum view)
        {
            switch (view)
            {
                case NavigationToViewRightPanelEnum.Edit:
                    BottomPanelIsVisible = true;
                    LibraryRightPanelVisible = false;
                    ShowHideNps(true);
                    AiAssistantViewModel.ShowOnboardingPopupIfNeed();
                    break;
                case NavigationToViewRightPanelEnum.Presets:
                    LibraryRightPanelVisible = false;
                    AiAssistantViewModel.ShowOnboardingPopupIfNeed();
                    break;
                case NavigationToViewRightPanelEnum.Library:
                    ShowHideNps(false);
                    AiAssistantViewModel.HideOnboardingPopupIfNeed();
                    break;
            }
            if (VersionOnboardingViewModel != null && VersionOnboardingViewModel.IsInProgress)
            {
                _eventAggregator.GetEvent<HideVersionOnboarding>().Publish();
            }
            if (_needShowFeedback)
            {
                bool isShowFeedback = !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Slides);
                ShowFeedback(isShowFeedback);
            }
        }

        /// <summary>
        /// Called once the first view is ready: activates the views, records the start-up view
        /// choices, and counts as one of the two calls TryToShowNews waits for.
        /// </summary>
        public void SetFirstActivatedView()
        {
            SetActivatedView();
            SendStartupAnalytics();
            TryToShowNews();
        }

        /// <summary>
        /// The first call only arms the flag, and every later call publishes the news event with
        /// the launch count. Whichever of two callers arrives second triggers it, so their order
        /// does not matter.
        /// </summary>
        public void TryToShowNews()
        {
            if (_isReadyToShowNews)
            {
                _eventAggregator.GetEvent<ShowEvderiaNews>().Publish(SettingsProvider.DAMSettings.LaunchNumber);
            }
            else
            {
                _isReadyToShowNews = true;
            }
        }

        /// <summary>
        /// In plugin mode the onboarding event is never published.
        /// </summary>
        public void ShowOnboarding()
        {
            if (!_isPluginMode)
            {
                _eventAggregator.GetEvent<ShowOnboarding>().Publish();
            }
        }

        /// <summary>
        /// The right panel is put on its settings view only outside plugin mode; the main
        /// navigation model is activated in both cases.
        /// </summary>
        public void SetActivatedView()
        {
            if (!_pluginHelper.IsPluginMode)
            {
                _rightPanelNavigationModel?.SetSettingsView();
            }
            _navigationModel?.SetFirstActivatedView();
        }

        /// <summary>
        /// Checks the launch arguments held by the model; FreeContext lets the continuation leave
        /// the calling context.
        /// </summary>
        public async Task CheckAppArgsAsync()
        {
            await _model.CheckAppArgsAsync().FreeContext();
        }

        public bool ShouldLoadSettingsFromArgs()
        {
            return _model.ShouldLoadSettingsFromArgs();
        }

        /// <summary>
        /// Handler for arguments passed by a later launch; the model call is started and not
        /// awaited.
        /// </summary>
        private void CheckAppArgs(IReadOnlyCollection<string> arguments)
        {
            if (!_pluginHelper.IsPluginMode)
            {
                _model.CheckAppArgsAsync(arguments).DontAwait();
            }
        }

        public Task SetFirstViewLicenseAsync(LicenseTypeEnum licenseTypeEnum)
        {
            return _navigationModel.ShowActivationViewAsync(licenseTypeEnum);
        }

        public void LoadImageFromSettings()
        {
            if (!_pluginHelper.IsPluginMode)
            {
                _model.Loader.LoadImageFromSetting();
            }
        }

        /// <summary>
        /// Opens a modal dialog owned by the main window. Each result maps to a translated label
        /// and an action that receives the failed image model. This dialog offers two exits: trash
        /// the image or close the application. ShowDialog blocks until the user picks one.
        /// </summary>
        private void OnImageLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
        {
            var dlg = new ReloadImageDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = new ReloadImageDialogViewModel(args, 
                    new Dictionary<ReloadDialogResultEnum, (string, Action<IDAMImageModel>)>()
                    {
                        [ReloadDialogResultEnum.MoveImageToTrash] = ("Move to trash".Translate(),MoveImageToTrash),
                        [ReloadDialogResultEnum.CloseApp] = ("Close <AppName>".Translate(),CloseApplication),
                    })
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Used for both processing failures and history load failures. Undoing one step and
        /// clearing the whole history are offered in addition to the trash and close choices.
        /// </summary>
        private void OnImageProcessingOperationFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
        {
            var dlg = new ReloadImageDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = new ReloadImageDialogViewModel(args, 
                    new Dictionary<ReloadDialogResultEnum, (string, Action<IDAMImageModel>)>()
                    {
                        [ReloadDialogResultEnum.RemoveCurrentState] = ("Undo last step".Translate(),RemoveLastStepAndReload),
                        [ReloadDialogResultEnum.RemoveAllStates] = ("Clear image history".Translate(),RemoveAllStepsAndReload),
                        [ReloadDialogResultEnum.MoveImageToTrash] = ("Move to trash".Translate(),MoveImageToTrash),
                        [ReloadDialogResultEnum.CloseApp] = ("Close <AppName>".Translate(),CloseApplication),
                    })
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// If the model cannot reload the image after dropping its last state,
        /// navigationModel.Close is called, the same outcome as the close choice.
        /// </summary>
        private void RemoveLastStepAndReload(IDAMImageModel model)
        {
            if (!_model.RemoveLastStepAndReload(model))
            {
                _navigationModel.Close();
            }
        }

        /// <summary>
        /// Same pattern as RemoveLastStepAndReload, but it drops the whole history; a failed reload
        /// also ends in navigationModel.Close.
        /// </summary>
        private void RemoveAllStepsAndReload(IDAMImageModel model)
        {
            if (!_model.RemoveAllImageHistoryAndReload(model))
            {
                _navigationModel.Close();
            }
        }

        /// <summary>
        /// Runs the mediator's MoveToTrash command, which takes no argument.
        /// </summary>
        private  void MoveImageToTrash(IDAMImageModel model)
        {
            var mediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            mediator.AttributesCommands.MoveToTrash.Execute();
        }

        /// <summary>
        /// Closing goes through the navigation model rather than the WPF Application object.
        /// </summary>
        private void CloseApplication(IDAMImageModel model)
        {
            _navigationModel.Close();
        }

        /// <summary>
        /// Runs whenever the model's load state changes. It hides a running version onboarding,
        /// then recomputes manipulation, stripe and lost-file state, then asks bindings to re-read
        /// the attributes visibility.
        /// </summary>
        private void OnImageLoadStateChanged()
        {
            if (VersionOnboardingViewModel != null && VersionOnboardingViewModel.IsInProgress)
            {
                _eventAggregator.GetEvent<HideVersionOnboarding>().Publish();
            }

            UpdateIsManipulationEnabled();
            ChangeStripeVisibility();
            UpdateIsLostViewVisible();
            RaisePropertyChanged(nameof(IsImageAttributesVisible));
        }

        /// <summary>
        /// The navigation model decides stripe visibility for the current module; the result comes
        /// back through StripePanelVisibilityChanged.
        /// </summary>
        private void ChangeStripeVisibility()
        {
            _navigationModel.ChangePanelVisibilityOnModuleChanged();
        }

        /// <summary>
        /// The web view is cleared first, so its OnNavigateFrom runs before the right panel swaps.
        /// IsPresets and IsLibrary are raised because they read the right-panel mode. The swap
        /// itself is not awaited, and its errors are logged.
        /// </summary>
        protected virtual void OnRightPanelCurrentViewChanged(IView currentView)
        {
            WebView = null;
            RaisePropertyChanged(nameof(IsPresets));
            RaisePropertyChanged(nameof(IsLibrary));
            SetViewAsync(currentView).DontAwaitLogError();
        }

        /// <summary>
        /// Mirror of the right-panel handler for the layers side; it does not raise IsPresets or
        /// IsLibrary.
        /// </summary>
        protected virtual void OnLeftPanelCurrentViewChanged(IView currentView)
        {
            WebView = null;
            SetLeftViewAsync(currentView).DontAwaitLogError();
        }

        /// <summary>
        /// The outgoing view gets OnNavigateFrom before it is replaced. The new view's
        /// OnNavigateToAsync is awaited with KeepContext before the manipulation flag is updated,
        /// so the flag reflects the new view.
        /// </summary>
        private async Task SetViewAsync(IView currentView)
        {
            RightPanelCurrentView?.OnNavigateFrom();
            RightPanelCurrentView = currentView;
            if (RightPanelCurrentView != null)
            {
                await RightPanelCurrentView.OnNavigateToAsync().KeepContext();
            }
            UpdateIsManipulationEnabled();
        }

        /// <summary>
        /// Same sequence as SetViewAsync, applied to the left panel.
        /// </summary>
        private async Task SetLeftViewAsync(IView currentView)
        {
            LeftPanelCurrentView?.OnNavigateFrom();
            LeftPanelCurrentView = currentView;
            if (LeftPanelCurrentView != null)
            {
                await LeftPanelCurrentView.OnNavigateToAsync().KeepContext();
            }
            UpdateIsManipulationEnabled();
        }

        private void OnCurrentStripeViewModelChanged(object stripeDataContext)
        {
            StripeViewModel = stripeDataContext;
        }

        /// <summary>
        /// The animation layer is visible only while the Slides module is current. The lost-file
        /// banners are recomputed for the new module, and any web view is dismissed.
        /// </summary>
        private void OnCurrentViewChanged(object currentView)
        {
            CurrentView = currentView;
            IsAnimationVisible = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Slides);
            
            UpdateIsLostViewVisible();
            WebView = null;
        }

        /// <summary>
        /// Example: the selected image is C:\Photos\a.jpg and C:\Photos no longer exists, so
        /// IsLostFolder is true and IsLostImage is forced false, because the folder banner takes
        /// priority. If the folder exists but the file is not accessible, IsLostImage is true
        /// unless the current node is the mobile node type. With no selection,
        /// GetDirectoryName(null) returns null and the null-conditional comparison yields false, so
        /// both banners are off.
        /// </summary>
        private void UpdateIsLostViewVisible()
        {
            string mainFolderOfCurrentImage;
            mainFolderOfCurrentImage = Path.GetDirectoryName(_mainContainer.SelectedModel?.GetImagePath());
            CatalogNodeModel damNodeModel = _mainContainer.CurrentNodeContainer?.NodeManager?.CurrentNode;
            IsLostFolder = !string.IsNullOrEmpty(mainFolderOfCurrentImage) && !Directory.Exists(mainFolderOfCurrentImage) && IsLostViewCanBeShowed();
            IsLostImage = _mainContainer.SelectedModel?.GetIsPathAccessible() == false && IsLostViewCanBeShowed() && !IsLostFolder && damNodeModel is not LuminarMobileNodeModel;
        }

        /// <summary>
        /// The banners are suppressed in the Slides, Presets, ProPresets and LuminarAi modules.
        /// </summary>
        private bool IsLostViewCanBeShowed()
        {
            return !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Slides) &&
                !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Presets) &&
                !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ProPresets) &&
                !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.LuminarAi);
        }

        /// <summary>
        /// In plugin mode no tutorial view model is created, so TutorialViewModel stays null.
        /// </summary>
        private void InitTutorial()
        {
            if (!_pluginHelper.IsPluginMode)
            {
                TutorialViewModel = new TutorialViewModel(_tutorialService, _eventAggregator, _imageComposerCreator, _licenseChecker, _mainContainer);
            }
        }

        /// <summary>
        /// When visible: Edit shows the right panel and layers, Presets shows only the right panel,
        /// and Library shows only the catalog panel, which is also withheld in plugin mode. When
        /// not visible, all three are false.
        /// </summary>
        private void OnRightPanelVisibilityChanged(bool isVisible)
        {
            RightPanelIsVisible = isVisible && !IsInLibrary();
            LayersPanelIsVisible = isVisible && !IsInLibrary() && !IsInPresets();
            CatalogPanelIsVisible = isVisible && IsInLibrary() && !_pluginHelper.IsPluginMode;
        }

        /// <summary>
        /// Any extension type other than None turns extension mode on. The same
        /// CancellationTokenSource goes to the extension view model and to the background task that
        /// sets the window background from the first image path, so both see the same cancellation.
        /// The side panels are then hidden through their handlers. For None, only the flag changes.
        /// </summary>
        private void OnPluginExtensionVisibilityChanged(PluginExtensionVisibilityArgs pluginArgs)
        {
            IsPluginExtensionMode = pluginArgs.ExtensionType != PluginExtensionType.None;
            if (IsPluginExtensionMode)
            {
                var sourceTokenSource = new CancellationTokenSource();
                PluginExtensionViewModel.SetMode(pluginArgs.ExtensionType, pluginArgs.ImagePaths, sourceTokenSource);

                Task.Run(() =>
                {
                    string firstImage = pluginArgs.ImagePaths.First();
                    _mainContainer.Current.ImagesManager.SetWindowsBackground(firstImage, sourceTokenSource.Token);
                });
                OnRightPanelVisibilityChanged(false);
                // Passing false can still leave the bottom panel visible, because that handler
                // also shows it outside Library, Presets, ContentPaint and generative modules.
                OnImageAttributesPanelVisibilityChanged(false);
            }
        }

        private void OnStripePanelVisibilityChanged(bool isVisible)
        {
            StripePanelIsVisible = isVisible;
        }

        /// <summary>
        /// Visible when asked, or otherwise whenever the user is in none of those places. Example:
        /// isVisible false in the Edit module with the Edit right panel gives true; the same call
        /// in Presets gives false.
        /// </summary>
        private void OnImageAttributesPanelVisibilityChanged(bool isVisible)
        {
            BottomPanelIsVisible = isVisible || (!IsInLibrary() && !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Presets) && !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ContentPaint) && !NavigationManager.Instance.IsCurrentModuleGenerative());
        }

        /// <summary>
        /// The library side panel can only be shown while the catalog panel is visible. The first
        /// request with animation off is turned into animated once; later requests pass through.
        /// Example: two calls with false give true, then false.
        /// </summary>
        private void OnLibraryRightPanelVisibilityChanged(bool isVisible, bool animateRightPanel)
        {
            LibraryRightPanelVisible = _catalogPanelIsVisible && isVisible;
            if (animateRightPanel == false && _isFirstTimeAnimationDisabled)
            {
                IsLibraryRightPanelAnimated = true;
                _isFirstTimeAnimationDisabled = false;
                return;
            }

            IsLibraryRightPanelAnimated = animateRightPanel;
        }

        /// <summary>
        /// Moving to another catalog node drops any feedback prompt, shown or pending, and
        /// refreshes the attributes visibility.
        /// </summary>
        private void OnCurrentNodeChanged(CatalogNodeModel model)
        {
            RaisePropertyChanged(nameof(IsImageAttributesVisible));
            if (_needShowFeedback || IsShowFeedback)
            {
                CleanFeedbackInfo();
            }
        }

        private void OnWebViewChanged(IView view)
        {
            WebView = view;
        }

        /// <summary>
        /// Manipulation is enabled whenever the model is not in its preview-load state. When it is
        /// enabled in Edit mode, the edit-open timing and navigation logs are closed. The version
        /// onboarding event is also published unless the selected image is a tutorial image or
        /// IsChineseVersion is set. This runs on every call that meets the conditions.
        /// </summary>
        private void UpdateIsManipulationEnabled()
        {
            bool isEditModeEnabled = _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Edit);
            IsManipulationEnabled = !_model.IsPreviewLoadState;

            if (IsManipulationEnabled && isEditModeEnabled)
            {
                _performanceLogger?.WriteLogEnd(nameof(LogEvents.OpenAndEnableEdit));
                _navigationLogger.End(NavigationToViewRightPanelEnum.Edit);
                var currentModel = _mainContainer.SelectedModel;
                if (currentModel is {IsImageTutorial: false} && !_applicationInfo.IsChineseVersion)
                {
                    _eventAggregator.GetEvent<ShowVersionOnboarding>().Publish();
                }
            }
        }

        /// <summary>
        /// Records the view mode and the right-panel tab at start-up; any tab other than Library or
        /// Edit is reported under the presets event.
        /// </summary>
        private static void SendStartupAnalytics()
        {
            Analytics.Send(AnalyticsEventsEnum.ViewModeUsageAtStart, SettingsProvider.DAMSettings.SelectedViewMode);
            AnalyticsEventsEnum analyticsEventsEnum = SettingsProvider.DAMSettings.SelectedRightPanelView switch
            {
                NavigationToViewRightPanelEnum.Library => AnalyticsEventsEnum.LibraryTabUsageAtStart,
                NavigationToViewRightPanelEnum.Edit => AnalyticsEventsEnum.EditTabUsageAtStart,
                _ => AnalyticsEventsEnum.PresetTabUsageAtStart
            };
            Analytics.Send(analyticsEventsEnum, SettingsProvider.DAMSettings.SelectedRightPanelView);
        }

        private bool IsInLibrary()
        {
            return _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Library);
        }

        private bool IsInPresets()
        {
            return _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Presets);
        }

        /// <summary>
        /// Shows the prompt only if the API asked for it, analytics are not disabled, and the Edit
        /// tab was selected; the flag is then cleared so it never shows again. A false argument
        /// leaves visibility unchanged.
        /// </summary>
        private void ShowHideNps(bool isEditTabSelected)
        {
            if (_isShouldDisplayNps && !_installerSettings.IsAnalyticsDisabled && isEditTabSelected)
            {
                IsNpsVisible = true;
                _isShouldDisplayNps = false;
                Analytics.Send(AnalyticsEventsEnum.NpsShow);
            }
        }

        /// <summary>
        /// A null rating is ignored, and nothing is sent when IsChineseVersion is set. Otherwise
        /// the vote is sent without awaiting, the thank-you view appears and an analytics event
        /// carries the rating.
        /// </summary>
        private void SetRatingExecute(int? rating)
        {
            if (rating == null)
            {
                return;
            }

            if (_applicationInfo.IsChineseVersion)
            {
                return;
            }

            _evderiaAPIHelper.SendVote(rating.Value).DontAwait();
            IsNpsThankYouVisible = true;
            Analytics.Send(AnalyticsEventsEnum.NpsRated, rating);
        }

        /// <summary>
        /// With no selected model the comparison against false is not true, so the attributes panel
        /// is hidden; it is also hidden in plugin mode and on the mobile node.
        /// </summary>
        private bool GetIsImageAttributesVisible()
        {
            return _mainContainer.SelectedModel?.IsImageTutorial == false
                   && !IsPluginMode
                   && !_mainContainer.IsCurrentNodeLuminarMobile;
        }

        /// <summary>
        /// Finds the root folder that contains the selected model in the current storage and hands
        /// it to the node LocateFolder command, then recomputes the banners so they reflect the
        /// located folder.
        /// </summary>
        private void LocateFolderCommandExecute()
        {
            DAMStorage storage = _mainContainer.Current.Storage;
            FolderNodeModel maxSubsetFolder = SearchModelHelper.FindParentRootFolderModel(storage?.RootFolder, storage?.SelectedModel);

            _nodeCommands.LocateFolder.Execute(maxSubsetFolder);
            UpdateIsLostViewVisible();
        }

        private void NpsCloseCommandExecute()
        {
            IsNpsThankYouVisible = false;
            IsNpsVisible = false;
        }

        /// <summary>
        /// Index 1 opens the cloud catalog for the licensed user id, and any other index reopens
        /// the local catalog path. The chosen index is then persisted so the constructor can
        /// restore it.
        /// </summary>
        private void LibraryTabChangedCommandExecute()
        {
            if (SelectedLibraryTabIndex == CloudTabIndex)
            {
                _filesCommands.OpenCloudCatalog.Execute(_licenseChecker.GetUserId());
            }
            else
            {
                _filesCommands.OpenCatalogFromHistory.Execute(_stateSettings.LocalCatalogPath);
            }

            _stateSettings.SelectedLibraryTabIndex = SelectedLibraryTabIndex;
        }

        /// <summary>
        /// Detaches while the outgoing container is still Current, before it is replaced.
        /// </summary>
        private void OnCatalogChangingStarted()
        {
            UnsubscribeContainerEvents();
        }

        /// <summary>
        /// Detaches again and then attaches to the new container, so the handlers end up attached
        /// once to the container that is current now.
        /// </summary>
        private void OnCatalogChanged()
        {
            UnsubscribeContainerEvents();
            SubscribeContainerEvents();
        }

        private void UnsubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged -= OnCurrentNodeChanged;
                _mainContainer.Current.GalleryImagesCollection.CurrentImageChanged -= OnCurrentImageChanged;
            }
        }

        /// <summary>
        /// Each attach also resets the library tab to the first entry without persisting it; the
        /// constructor overrides this from settings afterwards.
        /// </summary>
        private void SubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                SelectedLibraryTabIndex = 0;
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;
                _mainContainer.Current.GalleryImagesCollection.CurrentImageChanged += OnCurrentImageChanged;
            }
        }

        /// <summary>
        /// Reports the stored feature name with the like verdict, then clears the prompt;
        /// DislikeCommandExecute does the same with the dislike verdict.
        /// </summary>
        private void LikeCommandExecute()
        {
            Analytics.SendToolAnalytics(AnalyticsEventsEnum.Generative_CreditsFeedback, $"Like {_featureName}");
            CleanFeedbackInfo();
        }

        private void DislikeCommandExecute()
        {
            Analytics.SendToolAnalytics(AnalyticsEventsEnum.Generative_CreditsFeedback, $"Dislike {_featureName}");
            CleanFeedbackInfo();
        }

        /// <summary>
        /// The feature and image names are kept for the analytics message and the image check. The
        /// prompt shows at once in the Edit module; elsewhere it is deferred to the next module
        /// change.
        /// </summary>
        private void OnShowFeedback((string featureName, string imageName) feedback)
        {
            _feedbackImageName = feedback.imageName;
            _featureName = feedback.featureName;

            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Edit))
            {
                ShowFeedback(true);
            }
            else
            {
                _needShowFeedback = true;
            }
        }

        /// <summary>
        /// Only toggles visibility; the pending flag and stored names are left to
        /// CleanFeedbackInfo.
        /// </summary>
        private void ShowFeedback(bool isShow)
        {
            IsShowFeedback = isShow;
        }

        /// <summary>
        /// A shown or pending prompt survives only while the current image has the same file name
        /// it was raised for. A null model compares as null, which clears it unless no name was
        /// stored.
        /// </summary>
        private void OnCurrentImageChanged(IGalleryImageViewModel model)
        {
            if (_needShowFeedback || IsShowFeedback)
            {
                if (model?.Model.FileName != _feedbackImageName)
                {
                    CleanFeedbackInfo();
                }
            }
        }

        /// <summary>
        /// Resets the deferred flag and both stored names, then hides the prompt, so a later image
        /// or module change cannot bring it back.
        /// </summary>
        private void CleanFeedbackInfo()
        {
            _needShowFeedback = false;
            _feedbackImageName = null;
            _featureName = null;
            ShowFeedback(false);
        }
    }
}
