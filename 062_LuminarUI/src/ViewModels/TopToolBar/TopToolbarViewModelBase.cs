/*
 * Drives the application's top toolbar. It keeps bindable flags for which mode buttons are
 * checked, enabled or visible, and exposes lazily built Prism commands that forward to shared
 * panel-visibility and gallery mediator commands. The constructor stores its dependencies and
 * calls Init, which builds the helper models, hooks their callbacks and the event-aggregator
 * events, and installs can-execute functions on shared commands. State comes in through those
 * callbacks (module changes, license changes, selected image, plugin extension mode) and goes out
 * as property-change notifications. License state enters through IsBlockedByLicense, which several
 * enabled getters combine with their own field, so SetTrialState re-raises them together.
 */
using System.Threading.Tasks;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Enums.Analytics;
using Common.Files.FileOperations;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Commands;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Image;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Commands;
using Common.Infrastructure.Enums.Managers;
using Common.Infrastructure.Enums.Transformations;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents;
using Common.Infrastructure.Events.DevelopModeEvents;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.SystemEvents;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Event.UIEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using PluginExtensionType = Common.Infrastructure.Enums.Plugin.ExtensionType;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Localization;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Infrastructure.Models;
using Common.Infrastructure.Services;
using Common.Infrastructure.Tutorial;
using Common.Infrastructure.Utils;
using Common.MVVM;
using Common.UI.Localization;
using Common.Web;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using DAMCore.ImporterExporterCore;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.DataModels.Import;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Services;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Search.Mediators;
using Luminar.TopBar.Models;
using Luminar.UI.Dispatcher;
using Luminar.UI.Helpers;
using Luminar.UI.Models;
using LuminarAI.Core.Generative;
using LuminarAI.Core.Generative.Commands;
using LuminarAI.Core.Generative.ViewModels;
using Prism.Commands;
using Prism.Events;
using Tutorial.Extensions;

namespace Luminar.UI.ViewModels.TopToolBar
{
    /// <summary>
    /// Base toolbar view model. The virtual members (SetRightPanelButtonsIsChecked,
    /// OnRightPanelVisibilityChanged, ShowExportPopup, HideExportPopup, SaveCommandExecute and the
    /// generative and save can-execute checks) are no-ops or simple defaults here, which leaves
    /// their behavior to derived classes.
    /// </summary>
    public class TopToolbarViewModelBase : ObservableItem, ITopToolbarViewModel
    {
        /// <summary>
        /// Milliseconds that the Library, Develop and Presets handlers wait between marking a
        /// right-panel button as checked and executing the matching show command.
        /// </summary>
        private const int AnimationDelay = 300;

        private readonly IExtensionsManager _extensionsManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IAnalyticsHelper _analyticsHelper;
        private readonly IUpdateDialog _updateDialog;

        /// <summary>
        /// Created in Init by LoggersFactory. Only DevelopCommandExecuteAsync writes to it, through
        /// a null-conditional call.
        /// </summary>
        private IPerformanceLogger _logger;

        /// <summary>
        /// Built in Init. It exports to the plugin on request and reports ExportFinished and
        /// UserChanged back through the delegates set there.
        /// </summary>
        private TopToolbarModel _topToolbarModel;

        /// <summary>
        /// Shared panel commands taken from the common mediator in Init. This toolbar's Library,
        /// Develop, Presets and Export behavior all goes through them.
        /// </summary>
        protected PanelsVisibiltyCommandManager _panelsVisibilityCommands;

        /// <summary>
        /// Built in Init. It raises the module, right-panel and enabled-state callbacks this class
        /// listens to, and it answers the trash-node and adjusters can-execute queries.
        /// </summary>
        protected TopToolbarEnabledModel _topToolbarEnableModel;

        /// <summary>
        /// Built in Init and passed only to PanelsVisibilityMenuViewModel.
        /// </summary>
        private SettingsToolbarEnableModel _settingsToolbarEnableModel;

        private bool _panelsViewButtonIsVisible;

        private bool _isCatalogNavigationEnabled;

        private bool _isRightPanelModeButtonsEnabled;

        private bool _isShareChecked;

        private bool _isLibraryModeEnabled;

        private bool _purchaseVisible;

        private bool _isPurchaseButtonVisible;

        private bool _isSurveyVisible;

        private bool _isLoginView;

        private bool _isLiteVersion;

        private bool _showAnimation;

        private bool _isLibraryModeChecked;

        private bool _isDevelopModeChecked;

        private bool _isPresetsModeChecked;

        private bool _isPluginMode;

        private bool _isGalleryButtonChecked;

        private bool _isBlockedByLicense;

        private bool _isGallerySingleButtonsEnabled;

        private bool _isDevelopButtonEnabled;

        private bool _isOnboardingVisible;

        /// <summary>
        /// Last right-panel view reported by RightPanelViewChanged. It is protected so derived
        /// classes can read it, and nothing in this class reads it.
        /// </summary>
        protected NavigationToViewRightPanelEnum _selectedRightPanelView;

        private PanelsVisibilityMenuViewModel _panelsVisibilityMenuViewModel;
        
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Assigned in the constructor and again in Init, both times with the injected aggregator.
        /// </summary>
        private IEventAggregator _eventAggregator;

        private ICommonCommandMediatorContainer _mediatorContainer;

        /// <summary>
        /// Fetched in Init and used only for gallery and single-image navigation.
        /// </summary>
        private IDAMCommandMediatorContainer _damMediatorContainer;

        private DelegateCommand _cancelCommand;

        private DelegateCommand _applyCommand;

        private DelegateCommand _purchaseCommand;

        private DelegateCommand _surveyCommand;

        private DelegateCommand _extensionsShopCommand;

        private DelegateCommand _libraryCommand;

        private DelegateCommand _developCommand;

        private DelegateCommand _presetsCommand;

        private DelegateCommand _galleryCommand;

        private DelegateCommand _singleImageCommand;

        private DelegateCommand _cancelGenerativeModeCommand;

        private DelegateCommand _saveCommand;

        private DelegateCommand _updateAvailableCommand;

        private readonly IPluginHelper _pluginHelper;

        private readonly IInstrumentCollapser _collapser;

        private readonly MainContainer _mainContainer;
        private bool _isExportButtonEnabled;
        private bool _isTrial;
        /// <summary>
        /// True while a plugin extension is shown, meaning any ExtensionType other than None. While
        /// it is true, both Cancel and Apply are disabled.
        /// </summary>
        private bool _isPluginExtensionMode;
        private bool _isFreemium;
        private bool _isUpdateAvailable;

        /// <summary>
        /// Stores the injected services and wires everything up through Init. The renderManager,
        /// rightPanelNavigationModel, button state managers, dispatcher, historyService and
        /// hintExecutor are only passed on to Init and the helper models. They are not kept as
        /// fields.
        /// </summary>
        public TopToolbarViewModelBase(MainContainer mainContainer, IRenderManager renderManager, INavigationManager navigationManager, IEventAggregator eventAggregator,
            IRightPanelNavigationModel rightPanelNavigationModel, ITopBarButtonsStateManager topBarButtonsStateManager, ISettingsButtonsStateManager settingsButtonsStateManager,
            IPluginHelper pluginHelper, IInstrumentCollapser collapser, IHintExecutor hintExecutor, IDispatcher dispatcher, IImageOperationManager historyService,
            ISurveyWebClient surveyWebClient, IExtensionsManager extensionsManager, ILicenseChecker licenseChecker, IAnalyticsHelper analyticsHelper, IUpdateDialog updateDialog)
        {
            // Fetched before Init runs, because Init passes _mediatorContainer to
            // SettingsToolbarEnableModel and reads its PanelsVisibilityCommands.
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _navigationManager = navigationManager;
            _mainContainer = mainContainer;
            _eventAggregator = eventAggregator;
            _pluginHelper = pluginHelper;
            _collapser = collapser;
            _extensionsManager = extensionsManager;
            _licenseChecker = licenseChecker;
            _analyticsHelper = analyticsHelper;
            _updateDialog = updateDialog;

            // Re-evaluates the survey button after a successful survey submission. The web client
            // itself is not stored.
            surveyWebClient.Success += OnSurveySuccess;
            // Init reads _pluginHelper, _extensionsManager and _updateDialog, so the assignments
            // above must come first.
            Init(mainContainer, renderManager, navigationManager, eventAggregator, rightPanelNavigationModel, topBarButtonsStateManager, settingsButtonsStateManager, dispatcher, historyService, licenseChecker, hintExecutor);
        }

        /// <summary>
        /// Checked-state flags for the mode buttons. Like most setters here, they raise
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsLibraryModeChecked
        {
            get => _isLibraryModeChecked;
            set
            {
                if (_isLibraryModeChecked != value)
                {
                    _isLibraryModeChecked = value;
                    RaisePropertyChanged(nameof(IsLibraryModeChecked));
                }
            }
        }

        public bool IsDevelopModeChecked
        {
            get => _isDevelopModeChecked;
            set
            {
                if (_isDevelopModeChecked != value)
                {
                    _isDevelopModeChecked = value;
                    RaisePropertyChanged(nameof(IsDevelopModeChecked));
                }
            }
        }

        public bool IsPresetsModeChecked
        {
            get => _isPresetsModeChecked;
            set
            {
                if (_isPresetsModeChecked != value)
                {
                    _isPresetsModeChecked = value;
                    RaisePropertyChanged(nameof(IsPresetsModeChecked));
                }
            }
        }

        /// <summary>
        /// Computed on each read from IsPluginMode. The IsPluginMode setter raises a change only
        /// for its own name.
        /// </summary>
        public bool ApplyCancelBtnsVisible => IsPluginMode;

        public bool IsPluginMode
        {
            get => _isPluginMode;
            set
            {
                if (_isPluginMode != value)
                {
                    _isPluginMode = value;
                    RaisePropertyChanged(nameof(IsPluginMode));
                }
            }
        }

        public bool IsLiteVersion
        {
            get => _isLiteVersion;

            set => SetProperty(ref _isLiteVersion, value);
        }

        /// <summary>
        /// Права из лицензии бесплатной версии.
        /// </summary>
        public bool IsFreemium
        {
            get => _isFreemium;

            set => SetProperty(ref _isFreemium, value);
        }

        /// <summary>
        /// Отображать или нет в верхней панели надпись "Tag" со всплывающей подсказкой.
        /// </summary>
        public bool IsTagVisible => IsLiteVersion || IsFreemium;

        /// <summary>
        /// The getter also requires that the toolbar is not blocked by license, while the setter
        /// compares only the raw field. A license change therefore never passes through this
        /// setter, so SetTrialState raises this name itself. Example: a raw field of true while
        /// blocked reads as false.
        /// </summary>
        public bool IsLibraryModeEnabled
        {
            get => _isLibraryModeEnabled && !_isBlockedByLicense;
            set
            {
                if (_isLibraryModeEnabled != value)
                {
                    _isLibraryModeEnabled = value;
                    RaisePropertyChanged(nameof(IsLibraryModeEnabled));
                }
            }
        }

        public bool IsShareChecked
        {
            get => _isShareChecked;
            set
            {
                if (_isShareChecked != value)
                {
                    _isShareChecked = value;
                    RaisePropertyChanged(nameof(IsShareChecked));
                }
            }
        }

        public bool PanelsViewButtonIsVisible
        {
            get => _panelsViewButtonIsVisible;
            set
            {
                if (_panelsViewButtonIsVisible != value)
                {
                    _panelsViewButtonIsVisible = value;
                    RaisePropertyChanged(nameof(PanelsViewButtonIsVisible));
                }
            }
        }

        /// <summary>
        /// Uses the same license gating as IsLibraryModeEnabled. The raw flag is set by
        /// OnCatalogNavigationEnabledChanged, and the bound value is false whenever the toolbar is
        /// blocked by license.
        /// </summary>
        public bool IsCatalogNavigationEnabled
        {
            get => _isCatalogNavigationEnabled && !_isBlockedByLicense;
            set
            {
                if (_isCatalogNavigationEnabled != value)
                {
                    _isCatalogNavigationEnabled = value;
                    RaisePropertyChanged(nameof(IsCatalogNavigationEnabled));
                }
            }
        }

        /// <summary>
        /// Set true in Init and later by OnRightPanelModeButtonsEnabledChanged. The bound value is
        /// also gated by the license block.
        /// </summary>
        public bool IsRightPanelModeButtonsEnabled
        {
            get => _isRightPanelModeButtonsEnabled && !_isBlockedByLicense;
            set
            {
                if (_isRightPanelModeButtonsEnabled != value)
                {
                    _isRightPanelModeButtonsEnabled = value;
                    RaisePropertyChanged(nameof(IsRightPanelModeButtonsEnabled));
                }
            }
        }

        /// <summary>
        /// Written from three places: OnDevelopButtonEnabledChanged, OnSearchVisibilityChanged
        /// through it, and OnModuleChanged for the selected model. The last write wins, and the
        /// license block still forces false on read.
        /// </summary>
        public bool IsDevelopButtonEnabled
        {
            get => _isDevelopButtonEnabled && !_isBlockedByLicense;
            set
            {
                if (_isDevelopButtonEnabled != value)
                {
                    _isDevelopButtonEnabled = value;
                    RaisePropertyChanged(nameof(IsDevelopButtonEnabled));
                }
            }
        }

        public PanelsVisibilityMenuViewModel PanelsVisibilityMenuViewModel
        {
            get => _panelsVisibilityMenuViewModel;
            set
            {
                if (_panelsVisibilityMenuViewModel != value)
                {
                    _panelsVisibilityMenuViewModel = value;
                    RaisePropertyChanged(nameof(PanelsVisibilityMenuViewModel));
                }
            }
        }

        /// <summary>
        /// Unlike the guarded setters, this one raises on every assignment. It does not raise the
        /// gated enabled properties; SetTrialState does that after setting it.
        /// </summary>
        public bool IsBlockedByLicense
        {
            get => _isBlockedByLicense;
            set
            {
                _isBlockedByLicense = value;
                RaisePropertyChanged(nameof(IsBlockedByLicense));
            }
        }

        /// <summary>
        /// Set by OnModuleChanged to whether the current module is the gallery. It raises on every
        /// assignment.
        /// </summary>
        public bool IsGalleryButtonChecked
        {
            get => _isGalleryButtonChecked;
            set
            {
                _isGalleryButtonChecked = value;
                RaisePropertyChanged(nameof(IsGalleryButtonChecked));
            }
        }

        /// <summary>
        /// Written both by CheckForDisableGallerySingleButtons (by module) and by
        /// OnSelectImageChanged (by selection), so whichever ran last decides. The license block
        /// forces false on read.
        /// </summary>
        public bool IsGallerySingleButtonsEnabled
        {
            get => _isGallerySingleButtonsEnabled && !_isBlockedByLicense;
            set
            {
                _isGallerySingleButtonsEnabled = value;
                RaisePropertyChanged(nameof(IsGallerySingleButtonsEnabled));
            }
        }

        public bool IsOnboardingVisible
        {
            get => _isOnboardingVisible;
            set
            {
                if (_isOnboardingVisible != value)
                {
                    _isOnboardingVisible = value;
                    RaisePropertyChanged(nameof(IsOnboardingVisible));
                }
            }
        }

        /// <summary>
        /// Set from the license state by SetTrialState and OnUserChanged, and forced to true by
        /// OnNavigationToModule when navigating to Develop.
        /// </summary>
        public bool IsPurchaseButtonVisible
        {
            get => _isPurchaseButtonVisible;
            set
            {
                _isPurchaseButtonVisible = value;
                RaisePropertyChanged(nameof(IsPurchaseButtonVisible));
            }
        }

        public bool ShowAnimation
        {
            get => _showAnimation;
            set
            {
                _showAnimation = value;
                RaisePropertyChanged(nameof(ShowAnimation));
            }
        }


        public bool PurchaseVisible
        {
            get => _purchaseVisible;
            set
            {
                _purchaseVisible = value;
                RaisePropertyChanged(nameof(PurchaseVisible));
            }
        }

        public bool IsTrial
        {
            get => _isTrial;

            set => SetProperty(ref _isTrial, value);
        }

        public bool IsSurveyVisible
        {
            get => _isSurveyVisible;
            set
            {
                _isSurveyVisible = value;
                RaisePropertyChanged(nameof(IsSurveyVisible));
            }
        }

        public bool IsLoginView
        {
            get => _isLoginView;
            set
            {
                _isLoginView = value;
                RaisePropertyChanged(nameof(IsLoginView));
            }
        }

        public bool IsUpdateAvailable
        {
            get => _isUpdateAvailable;
            set
            {
                _isUpdateAvailable = value;
                RaisePropertyChanged(nameof(IsUpdateAvailable));
            }
        }

        /// <summary>
        /// Recomputed only by UpdateButtonsEnabled. It serves as the can-execute for the shared
        /// ShowExport command and as part of ApplyCommandCanExecute.
        /// </summary>
        public bool IsExportButtonEnabled
        {
            get => _isExportButtonEnabled;
            private set => SetProperty(ref _isExportButtonEnabled, value);
        }

        /// <summary>
        /// Constant false. UpdateExtensionsIcon still raises a change for it when an extension is
        /// installed or the user changes.
        /// </summary>
        public bool IsExtensionsDotVisible => false;

        /// <summary>
        /// Commands are created on first read and cached in their fields. The can-execute functions
        /// of Library, Develop and Presets ask the shared panel commands. They must therefore be
        /// refreshed with RaiseCanExecuteChanged when that state moves, as
        /// OnDevelopButtonEnabledChanged and OnEditingEnabledChanged do.
        /// </summary>
        public DelegateCommand LibraryCommand => _libraryCommand 
            ?? (_libraryCommand = new DelegateCommand(LibraryCommandExecuteAsync, LibraryCommandCanExecute));

        public DelegateCommand DevelopCommand => _developCommand 
            ?? (_developCommand = new DelegateCommand(DevelopCommandExecuteAsync, DevelopCommandCanExecute));

        public DelegateCommand PresetsCommand => _presetsCommand
            ?? (_presetsCommand = new DelegateCommand(PresetsCommandExecuteAsync, PresetsCommandCanExecute));

        /// <summary>
        /// Built without a can-execute function, so Prism treats them as always executable. Their
        /// execute methods check the DAM gallery commands before running them.
        /// </summary>
        public DelegateCommand GalleryCommand => _galleryCommand ?? (_galleryCommand = new DelegateCommand(GalleryCommandExecute));

        public DelegateCommand SingleImageCommand => _singleImageCommand ?? (_singleImageCommand = new DelegateCommand(SingleImageCommandExecute));

        /// <summary>
        /// Both depend on _isPluginExtensionMode, and Apply also depends on IsExportButtonEnabled.
        /// OnPluginExtensionVisibilityChanged and UpdateButtonsEnabled refresh them when those
        /// values change.
        /// </summary>
        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute, CancelCommandCanExecute));

        public DelegateCommand ApplyCommand => _applyCommand ?? (_applyCommand = new DelegateCommand(ApplyCommandExecute, ApplyCommandCanExecute));

        public DelegateCommand CancelGenerativeModeCommand => _cancelGenerativeModeCommand ??
                                                              (_cancelGenerativeModeCommand =
                                                                  new DelegateCommand(CancelGenerativeModeCommandExecute, CancelGenerativeModeCommandCanExecute));

        public DelegateCommand SaveCommand => _saveCommand ?? (_saveCommand = new DelegateCommand(SaveCommandExecute, SaveCommandCanExecute));

        public DelegateCommand UpdateAvailableCommand => _updateAvailableCommand ?? (_updateAvailableCommand = new DelegateCommand(UpdateAvailableCommandExecute));

        public DelegateCommand PurchaseCommand => _purchaseCommand 
            ?? (_purchaseCommand = new DelegateCommand(PurchaseCommandExecute));

        public DelegateCommand SurveyCommand => _surveyCommand 
            ?? (_surveyCommand = new DelegateCommand(SurveyCommandExecute));

        public DelegateCommand ExtensionsShopCommand => _extensionsShopCommand 
            ?? (_extensionsShopCommand = new DelegateCommand(ExtensionsShopCommandExecute));

        /// <summary>
        /// Shows or hides the onboarding state and tells the enabled-state model to adjust the
        /// toolbar buttons for it. _topToolbarEnableModel must already exist, which the
        /// constructor's call to Init ensures.
        /// </summary>
        public void SetOnboardingView(bool isOnboardingView)
        {
            IsOnboardingVisible = isOnboardingView;
            _topToolbarEnableModel.SetEnabledForOnboarding(isOnboardingView);
        }

        /// <summary>
        /// One-time wiring called from the constructor, where order matters. The helper models are
        /// built before their callbacks are hooked, and the callbacks are hooked before
        /// _topToolbarEnableModel.Initialize, so any callback raised during Initialize is already
        /// handled. The menu view model is built only once both enabled-state models exist.
        /// </summary>
        private void Init(MainContainer mainContainer, IRenderManager renderManager, INavigationManager navigationManager, IEventAggregator eventAggregator,
            IRightPanelNavigationModel rightPanelNavigationModel, ITopBarButtonsStateManager topBarButtonsStateManager, ISettingsButtonsStateManager settingsButtonsStateManager,
            IDispatcher dispatcher, IImageOperationManager historyService, ILicenseChecker licenseChecker, IHintExecutor hintExecutor)
        {
            _eventAggregator = eventAggregator;
            // Starting values: the right-panel buttons are on, and the library is available unless
            // the app runs as a plugin.
            IsRightPanelModeButtonsEnabled = true;
            IsLibraryModeEnabled = !_pluginHelper.IsPluginMode;
            _logger = LoggersFactory.CreatePerformanceLogger();
            // The account navigation manager is passed as its singleton instance rather than
            // injected.
            _topToolbarEnableModel = new TopToolbarEnabledModel(mainContainer, _pluginHelper, navigationManager, eventAggregator, rightPanelNavigationModel, topBarButtonsStateManager, global::Common.Infrastructure.Logics.AccountNavigationManager.Instance);
            _settingsToolbarEnableModel = new SettingsToolbarEnableModel(eventAggregator, settingsButtonsStateManager, navigationManager, _pluginHelper, _mediatorContainer, dispatcher);
            _topToolbarModel = new TopToolbarModel(renderManager, eventAggregator, historyService, licenseChecker, hintExecutor);
            _panelsVisibilityCommands = _mediatorContainer.PanelsVisibilityCommands;

            // Installing any of these extensions only refreshes IsExtensionsDotVisible.
            _extensionsManager.HDRMergeInstalled += UpdateExtensionsIcon;
            _extensionsManager.FocusStackingInstalled += UpdateExtensionsIcon;
            _extensionsManager.UpscaleInstalled += UpdateExtensionsIcon;
            _extensionsManager.PanoramaInstalled += UpdateExtensionsIcon;
            _extensionsManager.BackgroundRemovalInstalled += UpdateExtensionsIcon;
            _extensionsManager.FiltersInstalled += UpdateExtensionsIcon;
            
            // These are plain delegate assignments, not += subscriptions, so each one replaces
            // whatever handler the model held.
            _topToolbarModel.ExportFinished = OnExportFinished;
            _topToolbarModel.UserChanged = OnUserChanged;
            _topToolbarEnableModel.ViewModuleChanged += OnModuleChanged;
            _topToolbarEnableModel.DevelopButtonEnabledChanged += OnDevelopButtonEnabledChanged;
            _topToolbarEnableModel.SearchVisibilityChanged += OnSearchVisibilityChanged;
            _topToolbarEnableModel.PanelsViewButtonVisibilityChangedAction += OnPanelsViewButtonVisibilityChanged;
            _topToolbarEnableModel.CatalogNavigationEnabledChanged += OnCatalogNavigationEnabledChanged;
            _topToolbarEnableModel.RightPanelViewChanged += OnRightPanelViewChanged;
            _topToolbarEnableModel.RightPanelVisibilityChangedAction += OnRightPanelVisibilityChanged;
            _topToolbarEnableModel.RightPanelModeButtonsEnabledChanged += OnRightPanelModeButtonsEnabledChanged;
            _topToolbarEnableModel.LibraryButtonEnabledChanged += OnLibraryButtonEnabledChanged;
            _topToolbarEnableModel.Initialize(dispatcher);

            PanelsVisibilityMenuViewModel = new PanelsVisibilityMenuViewModel(_topToolbarEnableModel, _settingsToolbarEnableModel);

            // Installs this class's checks as the can-execute functions of shared mediator
            // commands, so every caller of those commands is gated by this toolbar's state. Both
            // checks end up asking _topToolbarEnableModel, one directly and one through the
            // overridable PanelsVisibilityChangeCanExecute.
            _mediatorContainer.PanelsVisibilityCommands.PanelsVisibilityChange.FunctionCanExecute = PanelsVisibilityChangeCanExecute;
            _mediatorContainer.PanelsVisibilityCommands.RightPanelVisibilityChange.FunctionCanExecute = AdjustersCommandCanExecute;
            // The lessons' Export step opens the export popup, while the Export button is enabled.
            _panelsVisibilityCommands.ShowExport.ActionExecute = ShowExportPopup;
            // The lambda is evaluated on each can-execute query, so it follows
            // IsExportButtonEnabled as UpdateButtonsEnabled changes it.
            _panelsVisibilityCommands.ShowExport.FunctionCanExecute = () => IsExportButtonEnabled;

            _damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            // Delivered on the UI thread and held by a strong reference
            // (keepSubscriberReferenceAlive is true), so this view model stays subscribed for the
            // life of the aggregator.
            _eventAggregator.GetEvent<TrialChanged>().Subscribe(OnTrialChanged, ThreadOption.UIThread, true);
            // SelectedImageModelChanged has two handlers. This one runs on the UI thread and
            // updates the gallery single-image buttons. The one below runs on the publisher thread
            // and refreshes the export and apply state.
            _eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectImageChanged, ThreadOption.UIThread, true);
            IsPluginMode = _pluginHelper.IsPluginMode;
            // Weak subscription on the UI thread, so Prism drops it if this view model is
            // collected.
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.UIThread, false);
            // With no thread option, Prism calls this handler on the publishing thread and holds
            // it by a weak reference. The same applies to the next two subscriptions.
            _eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageChanged);
            _eventAggregator.GetEvent<EditingEnabledChanged>().Subscribe(OnEditingEnabledChanged);
            _eventAggregator.GetEvent<PluginExtensionVisibilityChanged>().Subscribe(OnPluginExtensionVisibilityChanged);
            _updateDialog.Updated += OnUpdated;
            // Sets the initial survey button state from the stored settings.
            CheckSurveyButtonVisibility();
        }

        /// <summary>
        /// The dialog reports whether the app is up to date, so the value is inverted before it is
        /// shown and persisted in the DAM settings.
        /// </summary>
        private void OnUpdated(bool isUpdated)
        {
            IsUpdateAvailable = !isUpdated;
            SettingsProvider.DAMSettings.IsUpdateAvailable = !isUpdated;
        }

        private void OnSurveySuccess()
        {
            CheckSurveyButtonVisibility();
        }

        private void CheckSurveyButtonVisibility()
        {
            // The button is visible from the second launch on, until the survey is completed.
            // Example: LaunchNumber 1 gives false; LaunchNumber 3 with IsSurveyCompleted false
            // gives true.
            IsSurveyVisible = SettingsProvider.DAMSettings.LaunchNumber > 1 && !SettingsProvider.DAMSettings.IsSurveyCompleted;
        }

        private void OnSelectedImageChanged(SelectedImageChangedParameters parameters)
        {
            UpdateButtonsEnabled();
        }

        /// <summary>
        /// The base behavior only checks the Share button. The shared ShowExport command calls
        /// this, and derived classes can extend it.
        /// </summary>
        public virtual void ShowExportPopup()
        {
            IsShareChecked = true;
        }

        public virtual void HideExportPopup()
        {
        }

        /// <summary>
        /// An open search disables Develop and Presets: isVisible true passes false to
        /// OnDevelopButtonEnabledChanged.
        /// </summary>
        private void OnSearchVisibilityChanged(bool isVisible)
        {
            OnDevelopButtonEnabledChanged(!isVisible);
        }

        /// <summary>
        /// Refreshes the Develop and Presets can-execute along with the flag, because their state
        /// is queried from the shared panel commands rather than cached.
        /// </summary>
        private void OnDevelopButtonEnabledChanged(bool isEnabled)
        {
            IsDevelopButtonEnabled = isEnabled;
            DevelopCommand.RaiseCanExecuteChanged();
            PresetsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handles the module switch reported by _topToolbarEnableModel. It updates the gallery
        /// single-image buttons, the gallery checked state and Develop availability for the
        /// selected model. For browsing and edit modules, it then re-reads the license state.
        /// </summary>
        private void OnModuleChanged(NavigationToViewEnum navigationToViewEnum)
        {
            CheckForDisableGallerySingleButtons(navigationToViewEnum);

            IsGalleryButtonChecked = navigationToViewEnum == NavigationToViewEnum.Gallery;

            var model = _mainContainer.SelectedModel;

            if (model != null)
            {
                // A video, or an image whose path cannot be reached, disables Develop. With no
                // selected model, the previous value stays.
                IsDevelopButtonEnabled = !model.IsVideo && model.GetIsPathAccessible();
            }

            // Any module not listed, such as Develop or Login, leaves the license flags as they
            // are.
            switch (navigationToViewEnum)
            {
                case NavigationToViewEnum.Catalog:
                case NavigationToViewEnum.Gallery:
                case NavigationToViewEnum.Undefined:
                case NavigationToViewEnum.Share:
                case NavigationToViewEnum.Edit:
                    // When the toolbar is not yet blocked, SetTrialState(true) sets
                    // IsBlockedByLicense to true and refreshes every gated flag, the purchase
                    // state and the export button.
                    if (!IsBlockedByLicense)
                    {
                        SetTrialState(true);
                    }

                    // These reads repeat what SetTrialState sets, so they also run when the
                    // toolbar was already blocked and SetTrialState was skipped.
                    IsTrial = _licenseChecker.IsTrial;
                    IsFreemium = _licenseChecker.IsFreemium;
                    IsLiteVersion = _licenseChecker.IsLiteVersion;
                    ShowAnimation = IsTrial || IsLiteVersion || IsFreemium;
                    RaisePropertyChanged(nameof(IsTagVisible));
                    break;
            }
        }

        /// <summary>
        /// Handles the aggregator's navigation event, which is separate from the model's
        /// ViewModuleChanged callback. Develop forces the purchase button visible, and nothing in
        /// this method hides it again.
        /// </summary>
        private void OnNavigationToModule(NavigationToViewEnum navigationToViewMode)
        {
            if (navigationToViewMode == NavigationToViewEnum.Develop)
            {
                IsPurchaseButtonVisible = true;
            }

            IsLoginView = navigationToViewMode == NavigationToViewEnum.Login;
        }

        /// <summary>
        /// Central refresh for license changes. It sets the block flag and reloads the trial,
        /// freemium, lite and activation state from the license checker. It then raises every
        /// getter that folds in the block and recomputes Export and Apply.
        /// </summary>
        private void SetTrialState(bool state)
        {
            IsBlockedByLicense = state;
            PurchaseVisible = !_licenseChecker.IsActivated;
            IsTrial = _licenseChecker.IsTrial;
            IsFreemium = _licenseChecker.IsFreemium;
            IsLiteVersion = _licenseChecker.IsLiteVersion;
            // Example: an activated lite license gives PurchaseVisible false and IsLiteVersion
            // true, so the purchase button shows. An activated full license that is not a trial
            // shows neither the button nor the animation.
            IsPurchaseButtonVisible = PurchaseVisible || IsLiteVersion || IsFreemium;
            ShowAnimation = IsTrial || IsLiteVersion || IsFreemium;
            RaisePropertyChanged(nameof(IsTagVisible));
            // These getters combine their field with _isBlockedByLicense, and their setters would
            // not raise on a block change, so the names are raised here.
            RaisePropertyChanged(nameof(IsRightPanelModeButtonsEnabled));
            RaisePropertyChanged(nameof(IsLibraryModeEnabled));
            RaisePropertyChanged(nameof(IsCatalogNavigationEnabled));
            RaisePropertyChanged(nameof(IsGallerySingleButtonsEnabled));
            RaisePropertyChanged(nameof(IsDevelopButtonEnabled));
            UpdateButtonsEnabled();
        }

        private void UpdateButtonsEnabled()
        {
            // Export and Apply are unavailable while the toolbar is blocked by license or while
            // the current node is the trash.
            bool isCurrentNodeTrash = _topToolbarEnableModel.GetIsCurrentNodeTrash();

            IsExportButtonEnabled = !IsBlockedByLicense && !isCurrentNodeTrash;

            // Apply's can-execute reads IsExportButtonEnabled, so it is refreshed after each
            // recompute.
            ApplyCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A TrialChanged event clears the block and reloads the license state.
        /// </summary>
        private void OnTrialChanged()
        {
            SetTrialState(false);
        }

        /// <summary>
        /// Either a null parameter object or a null selected model disables the gallery
        /// single-image buttons.
        /// </summary>
        public void OnSelectImageChanged(SelectedImageChangedParameters parameters)
        {
            IsGallerySingleButtonsEnabled = parameters?.SelectedModel != null;
        }

        /// <summary>
        /// Only the gallery and the single-image view entered from Develop enable the single-image
        /// buttons; every other module disables them.
        /// </summary>
        private void CheckForDisableGallerySingleButtons(NavigationToViewEnum navigationToViewEnum)
        {
            switch (navigationToViewEnum)
            {
                case NavigationToViewEnum.SingleImageCatalogFromDevelop:
                case NavigationToViewEnum.Gallery:
                    IsGallerySingleButtonsEnabled = true;
                    break;
                default:
                    IsGallerySingleButtonsEnabled = false;
                    break;
            }
        }

        private void OnPanelsViewButtonVisibilityChanged(bool isVisible)
        {
            PanelsViewButtonIsVisible = isVisible;
        }

        private void OnCatalogNavigationEnabledChanged(bool isEnabled)
        {
            IsCatalogNavigationEnabled = isEnabled;
        }

        private void OnRightPanelModeButtonsEnabledChanged(bool isEnabled)
        {
            IsRightPanelModeButtonsEnabled = isEnabled;
        }

        private void OnLibraryButtonEnabledChanged(bool isEnabled)
        {
            // In plugin mode the library stays disabled, whatever the model reports.
            IsLibraryModeEnabled = isEnabled && !_pluginHelper.IsPluginMode;
        }

        /// <summary>
        /// No-op here; derived classes can react to right-panel visibility.
        /// </summary>
        protected virtual void OnRightPanelVisibilityChanged(bool isVisible)
        {
        }

        private void OnRightPanelViewChanged(NavigationToViewRightPanelEnum view)
        {
            _selectedRightPanelView = view;
        }

        /// <summary>
        /// No-op here. The Library, Develop and Presets handlers call it before their delay, so a
        /// derived class can check the matching button first.
        /// </summary>
        protected virtual void SetRightPanelButtonsIsChecked(NavigationToViewRightPanelEnum view)
        {
        }

        /// <summary>
        /// Used as the can-execute of the shared RightPanelVisibilityChange command and, by
        /// default, of PanelsVisibilityChange.
        /// </summary>
        private bool AdjustersCommandCanExecute()
        {
            return _topToolbarEnableModel.GetAdjustersCommandCanExecute();
        }

        private bool CancelCommandCanExecute()
        {
            return !_isPluginExtensionMode;
        }

        /// <summary>
        /// Apply needs two things: no plugin extension shown, and export enabled, which means not
        /// blocked and not in the trash.
        /// </summary>
        private bool ApplyCommandCanExecute()
        {
            return !_isPluginExtensionMode && IsExportButtonEnabled;
        }

        /// <summary>
        /// Library, Develop and Presets mirror the can-execute of the shared panel commands, whose
        /// state this class does not set.
        /// </summary>
        private bool LibraryCommandCanExecute()
        {
            return _panelsVisibilityCommands.ShowLibrary.CanExecute();
        }

        private bool DevelopCommandCanExecute()
        {
            return _panelsVisibilityCommands.ShowEdit.CanExecute();
        }

        private bool PresetsCommandCanExecute()
        {
            return _panelsVisibilityCommands.ShowPresets.CanExecute();
        }

        /// <summary>
        /// Collapses the last expanded instrument before leaving, sends the Cancel analytics event,
        /// then closes the application through the files Close command.
        /// </summary>
        private async void CancelCommandExecute()
        {
            await _collapser.CollapseLastExpandedAsync().FreeContext();
            Analytics.Send(AnalyticsEventsEnum.Cancel);
            CloseApplication();
        }

        /// <summary>
        /// Collapses the last expanded instrument first, then asks the toolbar model to export to
        /// the plugin. When the model later reports ExportFinished, OnExportFinished closes the
        /// application in plugin mode.
        /// </summary>
        private async void ApplyCommandExecute()
        {
            await _collapser.CollapseLastExpandedAsync().KeepContext();
            _topToolbarModel.ExportToPlugin();
            Analytics.Send(AnalyticsEventsEnum.Accept);
        }      
        
        /// <summary>
        /// Opens the update dialog, passing false to Show.
        /// </summary>
        private void UpdateAvailableCommandExecute()
        {
            _updateDialog.Show(false);
        }

        /// <summary>
        /// Defaults: Save is always enabled and does nothing; derived classes supply the behavior.
        /// </summary>
        protected virtual bool SaveCommandCanExecute()
        {
            return true;
        }

        protected virtual void SaveCommandExecute()
        {
        }

        /// <summary>
        /// Sends the cancel analytics event for the current generative module, if there is one, and
        /// publishes CancelGenerativeRequested for its subscribers.
        /// </summary>
        protected virtual void CancelGenerativeModeCommandExecute()
        {
            SendGenerativeAnalytics(AnalyticsEventsEnum.GenerativeRequestCanceled);
            _eventAggregator.GetEvent<CancelGenerativeRequested>().Publish();
        }

        protected virtual bool CancelGenerativeModeCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Lite and freemium users get the upgrade flow. Otherwise the purchase flow opens only
        /// while the license is not activated (PurchaseVisible), and an activated full license does
        /// nothing.
        /// </summary>
        private void PurchaseCommandExecute()
        {
            if (IsLiteVersion || IsFreemium)
            {
                _eventAggregator.GetEvent<ShowUpgrade>().Publish();
                Analytics.Send(AnalyticsEventsEnum.OpenBuyProAppButton);
            }
            else
            {
                if (PurchaseVisible)
                {
                    _eventAggregator.GetEvent<ShowPurchase>().Publish();
                    Analytics.Send(AnalyticsEventsEnum.OpenBuyNowButton);
                }
            }
            
        }

        private void SurveyCommandExecute()
        {
            _eventAggregator.GetEvent<ShowSurvey>().Publish();
        }

        /// <summary>
        /// Publishes ShowExtensionsShop with false and records the shop opening.
        /// </summary>
        private void ExtensionsShopCommandExecute()
        {
            _eventAggregator.GetEvent<ShowExtensionsShop>().Publish(false);
            Analytics.Send(AnalyticsEventsEnum.OpenExtensionsShop);
        }

        /// <summary>
        /// Navigates to the gallery only when the DAM gallery command allows it. The single-image
        /// command below follows the same pattern.
        /// </summary>
        protected void GalleryCommandExecute()
        {
            if (_damMediatorContainer.GalleryCommands.NavigateToGalleryView.CanExecute())
            {
                _damMediatorContainer.GalleryCommands.NavigateToGalleryView.Execute();
            }
        }

        private void SingleImageCommandExecute()
        {
            if (_damMediatorContainer.GalleryCommands.NavigateToSingleImageView.CanExecute())
            {
                _damMediatorContainer.GalleryCommands.NavigateToSingleImageView.Execute();
            }
        }

        /// <summary>
        /// Checks the button through the virtual hook, waits AnimationDelay (300 ms), then opens
        /// the library panel and records analytics. As an async void handler, the command returns
        /// to its caller at the first await.
        /// </summary>
        private async void LibraryCommandExecuteAsync()
        {
            SetRightPanelButtonsIsChecked(NavigationToViewRightPanelEnum.Library);
            await Task.Delay(AnimationDelay);
            _panelsVisibilityCommands.ShowLibrary.Execute();
            Analytics.Send(AnalyticsEventsEnum.OnOpenLibraryButton);
        }

        /// <summary>
        /// Same sequence as the library command, with a performance log start before the button
        /// change.
        /// </summary>
        private async void DevelopCommandExecuteAsync()
        {
            _logger?.WriteLogStart("OpenAndEnableEdit", true);
            SetRightPanelButtonsIsChecked(NavigationToViewRightPanelEnum.Edit);
            await Task.Delay(AnimationDelay);
            _panelsVisibilityCommands.ShowEdit.Execute();
            Analytics.Send(AnalyticsEventsEnum.OnOpenDevelopButton);
        }

        /// <summary>
        /// Same sequence for the presets panel.
        /// </summary>
        private async void PresetsCommandExecuteAsync()
        {
            SetRightPanelButtonsIsChecked(NavigationToViewRightPanelEnum.Presets);
            await Task.Delay(AnimationDelay);
            _panelsVisibilityCommands.ShowPresets.Execute();
            Analytics.Send(AnalyticsEventsEnum.OnOpenPresetsButton);
        }

        /// <summary>
        /// Called through the toolbar model's ExportFinished delegate. In plugin mode, it marks the
        /// export complete on the plugin helper, notifies the helper and closes the application.
        /// Outside plugin mode it does nothing.
        /// </summary>
        private void OnExportFinished()
        {
            if (IsPluginMode)
            {
                _pluginHelper.IsExportCompleted = true;
                _pluginHelper.ExportExecuted();
                CloseApplication();
            }
        }

        /// <summary>
        /// Reloads the license-derived flags after a user change, like SetTrialState but without
        /// touching IsBlockedByLicense or the gated button states.
        /// </summary>
        private void OnUserChanged()
        {
            PurchaseVisible = !_licenseChecker.IsActivated;
            IsTrial = _licenseChecker.IsTrial;
            IsFreemium = _licenseChecker.IsFreemium;
            IsLiteVersion = _licenseChecker.IsLiteVersion;
            IsPurchaseButtonVisible = PurchaseVisible || IsLiteVersion || IsFreemium;
            ShowAnimation = IsTrial || IsLiteVersion || IsFreemium;
            RaisePropertyChanged(nameof(IsTagVisible));
            UpdateExtensionsIcon();
        }

        private void UpdateExtensionsIcon()
        {
           RaisePropertyChanged(nameof(IsExtensionsDotVisible));
        }

        /// <summary>
        /// Looks up the common mediator again instead of using _mediatorContainer, runs its Close
        /// command, and then sends the close analytics event.
        /// </summary>
        protected void CloseApplication()
        {
            var applicationExit = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close;
            applicationExit.Execute();
            Analytics.Send(AnalyticsEventsEnum.CloseApplication);
        }

        /// <summary>
        /// Editing availability affects the shared ShowEdit and ShowPresets checks, so Develop and
        /// Presets re-query them.
        /// </summary>
        private void OnEditingEnabledChanged(bool isEnabled)
        {
            DevelopCommand.RaiseCanExecuteChanged();
            PresetsCommand.RaiseCanExecuteChanged();
        }
        
        private void OnPluginExtensionVisibilityChanged(PluginExtensionVisibilityArgs args)
        {
            // Any extension type other than None counts as extension mode. Cancel and Apply are
            // refreshed because both read this flag.
            _isPluginExtensionMode = args.ExtensionType != PluginExtensionType.None;
            ApplyCommand?.RaiseCanExecuteChanged();
            CancelCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Default can-execute for the shared PanelsVisibilityChange command. It uses the same
        /// adjusters check as RightPanelVisibilityChange.
        /// </summary>
        protected virtual bool PanelsVisibilityChangeCanExecute()
        {
            return AdjustersCommandCanExecute();
        }

        /// <summary>
        /// Maps the current module to an analytics category. ReplaceSky, RelightAI and Harmonize
        /// each get their own category, and any other module returns early and sends nothing, so
        /// the AI default never reaches the send call.
        /// </summary>
        private void SendGenerativeAnalytics(AnalyticsEventsEnum analyticsEventsEnum)
        {
            AnalyticsEventCategory analyticsEventCategory = AnalyticsEventCategory.AI;
            switch (_navigationManager.GetCurrentModule())
            {
                case NavigationToViewEnum.ReplaceSky:
                    analyticsEventCategory = AnalyticsEventCategory.ReplaceSky;
                    break;
                case NavigationToViewEnum.RelightAI:
                    analyticsEventCategory = AnalyticsEventCategory.RelightAI;
                    break;
                case NavigationToViewEnum.Harmonize:
                    analyticsEventCategory = AnalyticsEventCategory.Harmonize;
                    break;
                default:
                    return;
            }

            // Sends the selected model's Guid when a model is selected, otherwise null. The
            // returned task is not awaited.
            _analyticsHelper.SendAnalyticsAsync(analyticsEventsEnum, analyticsEventCategory, _mainContainer.SelectedModel?.Guid);
        }
    }
}
