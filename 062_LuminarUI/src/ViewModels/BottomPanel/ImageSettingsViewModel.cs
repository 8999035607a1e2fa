/*
 * Backs the image toolbar with commands for zoom, quick compare, split compare, resetting
 * adjustments, virtual copies, saving a preset and toggling the film strip. The constructor builds
 * a SettingsToolbarEnableModel, which decides what may run, and an ImageSettingsModel, which
 * applies zoom and compare changes to the rendered image. Init then wires the event aggregator,
 * the composer storage, the container's catalog events and the shared content-command mediator, so
 * that shortcuts and menus elsewhere reach the same handlers. Command availability is re-queried
 * when an edit is recorded, the selection changes, a composer is created or cleaned, or the
 * current node changes. Active split compare is ended whenever a composer loads or is cleaned, or
 * split compare may no longer run.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.Core.Templates.UserTemplates;
using Prism.Commands;
using Prism.Events;

namespace Luminar.UI.ViewModels.BottomPanel
{
    public partial class ImageSettingsViewModel : ObservableItem, IToolBarViewModel, ICompareSettingsViewModel
    {
        /// <summary>
        /// Supplies the selected model, the current node and the catalog change events.
        /// </summary>
        private readonly MainContainer _mainContainer;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Its CurrentImageComposer gates quick compare, split compare and Save as Preset; its
        /// lifecycle events end split compare.
        /// </summary>
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly ITemplatesCreator _templatesCreator;
        /// <summary>
        /// Created in the constructor; its *CanExecuteAction events drive the
        /// RaiseCanExecuteChanged calls below.
        /// </summary>
        private readonly SettingsToolbarEnableModel _settingsToolbarEnableModel;
        /// <summary>
        /// Carries out zoom and compare on the render and reports zoom mode and scale back through
        /// callbacks set in Init.
        /// </summary>
        private readonly ImageSettingsModel _imageSettingsModel;
        private readonly ICommonCommandMediatorContainer _mediatorContainer;
        /// <summary>
        /// The zoom menu; Init also exposes it as ZoomMenuViewModel, which the zoom commands
        /// delegate to.
        /// </summary>
        private readonly ZoomMenuValuesViewModel _zoomDevelopMenuValuesViewModel;
        private readonly GalleryCommandManager _galleryCommands;
        private readonly AttributesCommandManager _attributesCommands;
        private readonly IRenderManager _renderManager;
        private readonly PanelsVisibiltyCommandManager _panelsVisibilityCommands;
        private bool _isSplitCompare;
        private bool _isQuickCompare;
        /// <summary>
        /// Masks the zoom menu through the IsZoomMenuEnabled getter.
        /// </summary>
        private bool _isBlockedByLicense;
        private bool _isOnboardingVisible;
        private bool _quickPreviewIsVisible;
        private bool _splitCompareIsVisible;
        /// <summary>
        /// Raw flag only; read it through IsZoomMenuEnabled, which also applies the license block.
        /// </summary>
        private bool _isZoomMenuEnabled;
        private bool _zoomIsVisible;
        private bool _isLiteVersion;

        private bool _splitCompareIsEnabled;

        #region Commands

        private DelegateCommand _zoomInCommand;
        private DelegateCommand _zoomOutCommand;
        private DelegateCommand _showHideFilmStripCommand;
        private DelegateCommand _revertToOriginalCommand;
        private DelegateCommand _revertToOriginalNewCommand;
        private DelegateCommand _zoomCommand;
        private DelegateCommand _saveAsPresetCommand;
        private DelegateCommand _splitCompareCommand;
        private DelegateCommand _createVirtualCopyCommand;
        private DelegateCommand _importFromCloudCommand;
        private DelegateCommand<bool?> _quickCompareCommand;
        private IZoomMenuViewModel _zoomMenuViewModel;
        private ZoomModeEnum _zoomMode;
        private bool _isFilmStripVisible;
        private bool _isPluginMode;
        private bool _isLuminarMobileNode;
        #endregion

        /// <summary>
        /// Each command is created on first access and the same instance is returned after that, so
        /// RaiseCanExecuteChanged reaches the controls bound to it.
        /// </summary>
        public DelegateCommand ImportFromCloudCommand => _importFromCloudCommand ?? (_importFromCloudCommand = new DelegateCommand(ImportFromCloudCommandExecute));
        public DelegateCommandBase SaveAsPresetCommand => _saveAsPresetCommand ?? (_saveAsPresetCommand = new DelegateCommand(SaveAsPresetCommandExecute, SaveAsPresetCommandCanExecute));
        
        public DelegateCommand RevertToOriginalCommand => _revertToOriginalCommand ?? (_revertToOriginalCommand = new DelegateCommand(RevertToOriginalCommandExecute, RevertToOriginalCanExecute));
        public DelegateCommand RevertToOriginalNewCommand => _revertToOriginalNewCommand ?? (_revertToOriginalNewCommand = new DelegateCommand(RevertToOriginalNewCommandExecute, RevertToOriginalNewCommandCanExecute));
        public DelegateCommand CreateVirtualCopyCommand => _createVirtualCopyCommand ?? (_createVirtualCopyCommand = new DelegateCommand(CreateVirtualCopyCommandExecute, CreateVirtualCopyCommandCanExecute));
        /// <summary>
        /// The nullable argument lets a binding pass null, which QuickCompareCommandExecute treats
        /// as switching quick compare off.
        /// </summary>
        public DelegateCommand<bool?> QuickCompareCommand => _quickCompareCommand ?? (_quickCompareCommand = new DelegateCommand<bool?>(QuickCompareCommandExecute, QuickCompareCommandCanExecute));

        public DelegateCommand SplitCompareCommand => _splitCompareCommand ?? (_splitCompareCommand = new DelegateCommand(SplitCompareCommandExecute, SplitCompareCommandCanExecute));
        
        public DelegateCommand ShowHideFilmStripCommand => _showHideFilmStripCommand ?? (_showHideFilmStripCommand = new DelegateCommand(ShowHideFilmStripCommandExecute));

        public DelegateCommand ZoomCommand => _zoomCommand ?? (_zoomCommand = new DelegateCommand(ZoomCommandExecute, ZoomCommandCanExecute));
        public DelegateCommand ZoomInCommand => _zoomInCommand ?? (_zoomInCommand = new DelegateCommand(ZoomInCommandExecute, ZoomInCommandCanExecute));
        public DelegateCommand ZoomOutCommand => _zoomOutCommand ?? (_zoomOutCommand = new DelegateCommand(ZoomOutCommandExecute, ZoomOutCommandCanExecute));

        public bool QuickPreviewIsVisible
        {
            get => _quickPreviewIsVisible;
            set => SetProperty(ref _quickPreviewIsVisible, value);
        }

        public bool SplitCompareIsVisible
        {
            get => _splitCompareIsVisible;
            set => SetProperty(ref _splitCompareIsVisible, value);
        }
        
        public bool ZoomIsVisible
        {
            get => _zoomIsVisible;
            set => SetProperty(ref _zoomIsVisible, value);
        }
        
        public bool IsOnboardingVisible
        {
            get => _isOnboardingVisible;
            set => SetProperty(ref _isOnboardingVisible, value);
        }

        /// <summary>
        /// The getter ANDs the raw flag with the license block, but the setter stores only the raw
        /// flag, so a change of IsBlockedByLicense needs a manual RaisePropertyChanged. For
        /// example, raw true and blocked true give false.
        /// </summary>
        public bool IsZoomMenuEnabled
        {
            get => _isZoomMenuEnabled && !_isBlockedByLicense;
            set => SetProperty(ref _isZoomMenuEnabled, value);
        }

        public bool IsQuickCompare
        {
            get => _isQuickCompare;
            set => SetProperty(ref _isQuickCompare, value);
        }

        /// <summary>
        /// Must hold the wanted state before SplitCompareCommandExecute runs, because that method
        /// passes this value to the model.
        /// </summary>
        public bool IsSplitCompare
        {
            get => _isSplitCompare;
            set => SetProperty(ref _isSplitCompare, value);
        }

        public bool IsBlockedByLicense
        {
            get => _isBlockedByLicense;
            set => SetProperty(ref _isBlockedByLicense, value);
        }

        /// <summary>
        /// Set to _zoomDevelopMenuValuesViewModel in Init; the zoom commands call into it and would
        /// fail before that assignment.
        /// </summary>
        public IZoomMenuViewModel ZoomMenuViewModel
        {
            get => _zoomMenuViewModel;
            set => SetProperty(ref _zoomMenuViewModel, value);
        }

        public ZoomModeEnum ZoomMode
        {
            get => _zoomMode;
            set => SetProperty(ref _zoomMode, value);
        }

        public bool IsLiteVersion
        {
            get => _isLiteVersion;
            set => SetProperty(ref _isLiteVersion, value);
        }

        public bool IsFilmStripVisible
        {
            get => _isFilmStripVisible;
            set => SetProperty(ref _isFilmStripVisible, value);
        }

        public bool IsPluginMode
        {
            get => _isPluginMode;
            set => SetProperty(ref _isPluginMode, value);
        }

        public bool SplitCompareIsEnabled
        {
            get => _splitCompareIsEnabled;
            set => SetProperty(ref _splitCompareIsEnabled, value);
        }

        public bool IsLuminarMobileNode
        {
            get => _isLuminarMobileNode;
            set => SetProperty(ref _isLuminarMobileNode, value);
        }

        /// <summary>
        /// The mediators come from the CommandMediatorContainer singleton. Both models are built
        /// before Init because Init subscribes to them.
        /// </summary>
        public ImageSettingsViewModel(IEventAggregator eventAggregator, IRenderManager renderManager, ISettingsButtonsStateManager settingsButtonsStateManager, INavigationManager navigationManager, IPluginHelper pluginHelper, ILicenseChecker licenseChecker, IImageComposerStorage imageComposerStorage, MainContainer mainContainer, ITemplatesCreator templatesCreator, IDispatcher dispatcher, IImageOperationManager imageOperationManager)
        {
            _mainContainer = mainContainer;
            _eventAggregator = eventAggregator;
            _imageComposerStorage = imageComposerStorage;
            _templatesCreator = templatesCreator;
            _renderManager = renderManager;
            var instanceDam = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            _galleryCommands = instanceDam.GalleryCommands;
            _attributesCommands = instanceDam.AttributesCommands;
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _panelsVisibilityCommands = _mediatorContainer.PanelsVisibilityCommands;
            _settingsToolbarEnableModel = new SettingsToolbarEnableModel(_eventAggregator, settingsButtonsStateManager, navigationManager, pluginHelper, _mediatorContainer, dispatcher);
            _imageSettingsModel = new ImageSettingsModel(mainContainer, renderManager, _mediatorContainer, _imageComposerStorage);
            _zoomDevelopMenuValuesViewModel = new ZoomMenuValuesViewModel();
            
            // Keeps IsLiteVersion in step with the license checker after construction.
            licenseChecker.IsLiteVersionChanged += OnIsLiteVersionChanged;
            // An edit, its undo and its redo change what Revert and Save as Preset can do.
            imageOperationManager.StepRecorded += _ => RaiseImageCommandsCanExecute();
            imageOperationManager.ImageHistoryStepChanged += RaiseImageCommandsCanExecute;
            // Read once here; nothing in this class updates it later.
            IsPluginMode = pluginHelper.IsPluginMode;
            // Runs last, once every field Init uses has been assigned.
            Init();
        }

        private void OnIsLiteVersionChanged(bool isLiteVersion)
        {
            IsLiteVersion = isLiteVersion;   
        }

        /// <summary>
        /// Wires every event source and mediator slot. The aggregator handlers run on the UI
        /// thread. The true argument keeps a strong reference: Prism holds subscribers weakly by
        /// default, so the lambda would otherwise be collectable.
        /// </summary>
        private void Init()
        {
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Subscribe(OnRightPanelModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationModeleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FilmStripVisibilityChanged>().Subscribe(OnFilmStripVisibilityChanged, ThreadOption.UIThread);
            // The image's buttons follow the selected image and its edits.
            _eventAggregator.GetEvent<Luminar.DAM.Core.DAMEvents.SelectedImageModelChanged>().Subscribe(_ => RaiseImageCommandsCanExecute(), ThreadOption.UIThread, true);
            _eventAggregator.GetEvent<Luminar.DAM.Core.DAMEvents.AdjustmentReset>().Subscribe(RaiseImageCommandsCanExecute, ThreadOption.UIThread, true);
            // The enable model signals when its rules change, and each handler re-queries the
            // matching command.
            _settingsToolbarEnableModel.ImageQuickCompareCanExecuteAction += RaiseImageQuickCompareCanExecute;
            _settingsToolbarEnableModel.SplitCompareCanExecuteAction += RaiseSplitCompareCanExecute;
            _settingsToolbarEnableModel.ViewModuleChanged += OnModuleChanged;
            _settingsToolbarEnableModel.ZoomCanExecuteAction += RaiseZoomCanExecute;
            _settingsToolbarEnableModel.ZoomInCanExecuteAction += RaiseZoomInCanExecute;
            _settingsToolbarEnableModel.ZoomOutCanExecuteAction += RaiseZoomOutCanExecute;
            // These are assignments rather than subscriptions, so each content command has exactly
            // one handler. The last view model to assign one receives the shortcut or menu action.
            _mediatorContainer.ContentCommands.SplitCompare.ActionExecute = OnSplitCompareCommand;
            _mediatorContainer.ContentCommands.QuickCompare.ActionExecute = OnQuickCompareCommand;
            _mediatorContainer.ContentCommands.ZoomOut.ActionExecute = ZoomOutCommandExecute;
            _mediatorContainer.ContentCommands.ZoomIn.ActionExecute = ZoomInCommandExecute;
            _mediatorContainer.ContentCommands.FitToScreen.ActionExecute = FitToScreen;
            _mediatorContainer.ContentCommands.Zoom100.ActionExecute = Zoom100;
            // Mediator callers see the same availability rules as the toolbar buttons.
            _mediatorContainer.ContentCommands.ZoomIn.FunctionCanExecute = ZoomInCommandCanExecute;
            _mediatorContainer.ContentCommands.ZoomOut.FunctionCanExecute = ZoomOutCommandCanExecute;
            _mediatorContainer.ContentCommands.FitToScreen.FunctionCanExecute = FitToScreenZoom100CanExecute;
            _mediatorContainer.ContentCommands.Zoom100.FunctionCanExecute = FitToScreenZoom100CanExecute;
            // Menu zoom requests go straight to the image settings model, which also answers
            // whether further zoom in or out is possible.
            _zoomDevelopMenuValuesViewModel.Zoom += _imageSettingsModel.ZoomValueChange;
            _zoomDevelopMenuValuesViewModel.ZoomIn += _imageSettingsModel.ZoomIn;
            _zoomDevelopMenuValuesViewModel.ZoomOut += _imageSettingsModel.ZoomOut;
            _zoomDevelopMenuValuesViewModel.IsCanZoomIn = _imageSettingsModel.IsCanZoomIn;
            _zoomDevelopMenuValuesViewModel.IsCanZoomOut = _imageSettingsModel.IsCanZoomOut;
            // The model reports back through these callbacks, which update ZoomMode and the menu's
            // scale values.
            _imageSettingsModel.ZoomModeChanged = ZoomModeChanged;
            _imageSettingsModel.FitToScreenScaleChanged = FitToScreenScaleChanged;
            _imageSettingsModel.ZoomScaleChanged = ZoomScaleChanged;
            ZoomMenuViewModel = _zoomDevelopMenuValuesViewModel;
            // Initial value; RaiseZoomCanExecute keeps it current afterwards.
            IsZoomMenuEnabled = _settingsToolbarEnableModel.GetIsZoomCanExecute();
            _imageComposerStorage.ComposerInit += OnComposerInited;
            _imageComposerStorage.ComposerLoading += OnComposerLoading;
            _imageComposerStorage.ComposerCleaning += OnComposerCleaning;
            
            // The node manager may not exist yet. In that case the node subscription is made later
            // by SubscribeContainerEvents when the catalog changes.
            if (_mainContainer.Current?.NodeManager != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;  
            }

            _mainContainer.CatalogChanged += OnCatalogChanged;
            _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
        }
        
        /// <summary>
        /// Publishes SplitCompareEnabled as true whatever isComposed is, then re-queries every
        /// command that depends on the composer.
        /// </summary>
        private void OnComposerInited(bool isComposed)
        {
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(true);
            RaiseImageQuickCompareCanExecute();
            RaiseSplitCompareCanExecute();
            RaisePropertyChanged(nameof(IsZoomMenuEnabled));
            RaiseImageCommandsCanExecute();
        }

        /// <summary>
        /// Ends split compare before another image loads into the composer.
        /// </summary>
        private void OnComposerLoading()
        {
            FinishSplitCompare();   
        }

        /// <summary>
        /// Ends split compare and re-queries the compare commands, whose CanExecute checks
        /// CurrentImageComposer.
        /// </summary>
        private void OnComposerCleaning(IImageComposer composer)
        {
            FinishSplitCompare();
            RaiseImageQuickCompareCanExecute();    
            RaiseSplitCompareCanExecute();
        }

        /// <summary>
        /// Only the develop and messages panels turn the tools on. Other panels leave the flags as
        /// they are, while the film strip command is refreshed every time.
        /// </summary>
        private void OnRightPanelModuleChanged(NavigationToViewRightPanelEnum view)
        {
            if (view == NavigationToViewRightPanelEnum.DevelopPanel || view == NavigationToViewRightPanelEnum.MessagesPanel)
            {
                ZoomIsVisible = true;
                QuickPreviewIsVisible = true;
                SplitCompareIsEnabled = true;
            }
            ShowHideFilmStripCommand?.RaiseCanExecuteChanged();
        }

        private void OnNavigationModeleChanged(NavigationToViewEnum mode)
        {
            if(mode == NavigationToViewEnum.Catalog)
            {           
                ShowHideFilmStripCommand?.RaiseCanExecuteChanged();
            }
        }

        private void OnFilmStripVisibilityChanged(bool isVisible)
        {
            IsFilmStripVisible = isVisible;
        }

        private bool RevertToOriginalCanExecute()
        {
            return false;
        }

        private void RevertToOriginalCommandExecute()
        {
        }

        /// <summary>
        /// The visible reset action; its availability comes from the gallery's ResetAdjustment
        /// command.
        /// </summary>
        private void RevertToOriginalNewCommandExecute()
        {
            ResetAdjustmentExecute();
        }

        /// <summary>
        /// Fetches the DAM mediator on each call instead of using a stored field.
        /// </summary>
        private void ImportFromCloudCommandExecute()
        {
            CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().CloudCommands.ImportImageFromCloud.Execute();
        }

        /// <summary>
        /// Mirrors the attributes command so the toolbar button and the shared command agree.
        /// </summary>
        private bool CreateVirtualCopyCommandCanExecute()
        {
            return _attributesCommands.CreateVirtualCopyCommand.CanExecute();
        }

        private void CreateVirtualCopyCommandExecute()
        {
            _attributesCommands.CreateVirtualCopyCommand.Execute();
        }

        /// <summary>
        /// Analytics is sent only after the reset has been issued.
        /// </summary>
        private void ResetAdjustmentExecute()
        {
            _galleryCommands.ResetAdjustment.Execute();
            Analytics.Send(AnalyticsEventsEnum.ResetAdjustment, null);
        }

        private bool RevertToOriginalNewCommandCanExecute()
        {
            return _galleryCommands.ResetAdjustment.CanExecute();
        }
        
        /// <summary>
        /// False when there is no composer or it reports no changes. For example, a freshly opened,
        /// unedited image disables the button.
        /// </summary>
        private bool SaveAsPresetCommandCanExecute()
        {
            return _imageComposerStorage.CurrentImageComposer?.IsAnyChangesExist() ?? false;
        }

        /// <summary>
        /// Opens the user presets panel, then yields so the rest runs on a later turn and the panel
        /// request takes effect before the template is created. The template gets the localized
        /// default name.
        /// </summary>
        private async void SaveAsPresetCommandExecute()
        {
            _panelsVisibilityCommands.ShowUserPresets.Execute();
            await Task.Yield();
            _templatesCreator.CreateTemplate(TranslatorExtension.Translate("My Preset"));
        }
        
        /// <summary>
        /// The argument is ignored; availability depends only on the enable model and on a composer
        /// being present.
        /// </summary>
        private bool QuickCompareCommandCanExecute(bool? isQuickCompare)
        {
            return _settingsToolbarEnableModel.GetIsImageQuickCompareCanExecute() && _imageComposerStorage.CurrentImageComposer != null;
        }
        
        private bool SplitCompareCommandCanExecute()
        {
            return _settingsToolbarEnableModel.GetIsSplitCompareCanExecute() && _imageComposerStorage.CurrentImageComposer != null;
        }

        /// <summary>
        /// A null argument only clears the flag and does not call the model. Otherwise work happens
        /// only when the state actually changes. For example, with IsQuickCompare false and true
        /// passed, the flag is set, the model switches compare on and analytics is sent; passing
        /// false again does nothing.
        /// </summary>
        private void QuickCompareCommandExecute(bool? isVisible)
        {
            if (isVisible == null)
            {
                SetImageQuickCompare(false);
                return;
            }

            var isCompare = isVisible.HasValue && isVisible.Value;

            if (IsQuickCompare != isCompare)
            {
                SetImageQuickCompare(isCompare);
                _imageSettingsModel.ImageQuickCompareExecute(isCompare);
                if (isCompare)
                {
                    Analytics.Send(AnalyticsEventsEnum.QuickPreview, null);
                }
            }
        }

        /// <summary>
        /// Clears the flag first so that SplitCompareCommandExecute sends false to the model. Does
        /// nothing when split compare is not active.
        /// </summary>
        private void FinishSplitCompare()
        {
            if (IsSplitCompare)
            {
                IsSplitCompare = false;
                SplitCompareCommandExecute();
            }   
        }

        /// <summary>
        /// Applies the current IsSplitCompare value, so callers set the flag before calling this.
        /// </summary>
        private void SplitCompareCommandExecute()
        {
            _imageSettingsModel.ImageSplitCompareExecute(IsSplitCompare);
        }
        /// <summary>
        /// Returns early only when the flag is already true and true is requested; every other case
        /// assigns, and SetProperty skips the notification when nothing changes.
        /// </summary>
        private void SetImageQuickCompare(bool isVisible)
        {
            if(IsQuickCompare && IsQuickCompare == isVisible)
            {
                return;
            }
            IsQuickCompare = isVisible;
        }

        /// <summary>
        /// Mediator shortcut: toggles quick compare through the same path the toolbar uses.
        /// </summary>
        private void OnQuickCompareCommand()
        {
            QuickCompareCommandExecute(!IsQuickCompare);
        }

        /// <summary>
        /// Flips the flag, then applies the new value to the model.
        /// </summary>
        private void OnSplitCompareCommand()
        {
            IsSplitCompare = !IsSplitCompare;
            SplitCompareCommandExecute();
        }

        /// <summary>
        /// Updates the local flag and tells the enable model, which may then raise its CanExecute
        /// actions.
        /// </summary>
        public void SetOnboardingView(bool isOnboardingView)
        {
            IsOnboardingVisible = isOnboardingView;
            _settingsToolbarEnableModel.SetEnabledForOnboarding(isOnboardingView);
        }

        /// <summary>
        /// Called on recorded edits, history steps, selection changes, adjustment resets and
        /// composer init, because all of these affect reset, virtual copy and preset availability.
        /// </summary>
        private void RaiseImageCommandsCanExecute()
        {
            RevertToOriginalNewCommand.RaiseCanExecuteChanged();
            CreateVirtualCopyCommand.RaiseCanExecuteChanged();
            SaveAsPresetCommand.RaiseCanExecuteChanged();
        }

        private void RaiseImageQuickCompareCanExecute()
        {
            QuickCompareCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// After re-querying, ends an active split compare once it may no longer run. For example,
        /// when the composer is removed, CanExecute turns false and the model receives false.
        /// </summary>
        private void RaiseSplitCompareCanExecute()
        {
            SplitCompareCommand.RaiseCanExecuteChanged();
            if(!SplitCompareCommand.CanExecute())
            {
                FinishSplitCompare();
            }
        }
        
        #region Zoom

        /// <summary>
        /// The menu may change the scale, so zoom in and zoom out are re-queried. A value the user
        /// set also notifies the render through RaiseUserMadeAction.
        /// </summary>
        private void ZoomCommandExecute()
        {
            ZoomMenuViewModel.ZoomCommandExecute();
            RaiseZoomCommandsCanExecute();
            if (_zoomDevelopMenuValuesViewModel.IsUserSetValue)
                RaiseUserMadeAction();
        }

        private void ZoomOutCommandExecute()
        {
            ZoomMenuViewModel.ZoomOutCommandExecute();
            RaiseZoomCommandsCanExecute();
        }

        private void ZoomInCommandExecute()
        {
            ZoomMenuViewModel.ZoomInCommandExecute();
            RaiseZoomCommandsCanExecute();
        }

        /// <summary>
        /// Does nothing when there is no render manager or no image state.
        /// </summary>
        private void FitToScreen()
        {
            _renderManager?.ImageState?.ZoomModeChange(ZoomModeEnum.FitToScreen);
        }

        private void Zoom100()
        {
            _renderManager?.ImageState?.ZoomModeChange(ZoomModeEnum.Zoom100);
        }

        private bool ZoomCommandCanExecute()
        {
            return _settingsToolbarEnableModel.GetIsZoomCanExecute() && ZoomMenuViewModel.ZoomCommandCanExecute();
        }

        private bool ZoomOutCommandCanExecute()
        {
            // Comparing with false rules out both videos and a missing selection, since a null
            // SelectedModel yields null rather than false.
            return _mainContainer.SelectedModel?.IsVideo == false && _settingsToolbarEnableModel.GetIsZoomCanExecute() && ZoomMenuViewModel.ZoomOutCommandCanExecute();
        }

        private bool ZoomInCommandCanExecute()
        {
            return _mainContainer.SelectedModel?.IsVideo == false && _settingsToolbarEnableModel.GetIsZoomCanExecute() && ZoomMenuViewModel.ZoomInCommandCanExecute();
        }

        /// <summary>
        /// Shared by Fit to Screen and Zoom 100%, which need a non-video selection and zoom
        /// permission.
        /// </summary>
        private bool FitToScreenZoom100CanExecute()
        {
            return _mainContainer.SelectedModel?.IsVideo == false && _settingsToolbarEnableModel.GetIsZoomCanExecute();
        }

        /// <summary>
        /// Only requests the change; IsFilmStripVisible is updated later by
        /// FilmStripVisibilityChanged.
        /// </summary>
        private void ShowHideFilmStripCommandExecute()
        {
            _panelsVisibilityCommands.FilmStripVisibilityChange.Execute();
        }

        private void ZoomModeChanged(ZoomModeEnum zoomMode)
        {
            ZoomMode = zoomMode;
        }

        private void ZoomScaleChanged(double value)
        {
            _zoomDevelopMenuValuesViewModel.ZoomScaleChanged(value);
        }

        /// <summary>
        /// A new fit-to-screen scale moves the zoom limits, so zoom in and zoom out are re-queried.
        /// </summary>
        private void FitToScreenScaleChanged(double value)
        {
            _zoomDevelopMenuValuesViewModel.SetFitToScreenValue(value);
            RaiseZoomCommandsCanExecute();
        }    

        #endregion
        
        /// <summary>
        /// Messages turns on the license block, while both plugin modes hide zoom and quick preview
        /// and disable split compare. Any other module restores the tools unless the current node
        /// is a mobile node, and refreshes IsZoomMenuEnabled because it is computed.
        /// </summary>
        private void OnModuleChanged(NavigationToViewEnum navigationToViewEnum)
        {
            switch (navigationToViewEnum)
            {
                case NavigationToViewEnum.Messages:
                    // Skips the update when the block is already set.
                    if (!IsBlockedByLicense)
                    {
                        SetTrialState(true);
                    }
                    break;
                case NavigationToViewEnum.PluginGridMode:
                    ZoomIsVisible = false;
                    QuickPreviewIsVisible = false;
                    SplitCompareIsEnabled = false;
                    break;
                case NavigationToViewEnum.PluginAdvancedMode:
                    ZoomIsVisible = false;
                    QuickPreviewIsVisible = false;
                    SplitCompareIsEnabled = false;
                    break;
                default:
                    // Read live from the container each time, so the values follow the current
                    // node.
                    ZoomIsVisible = !IsLuminarMobileNodeModel();
                    SplitCompareIsVisible = !IsLuminarMobileNodeModel();
                    QuickPreviewIsVisible = !IsLuminarMobileNodeModel();
                    SplitCompareIsEnabled = true;
                    IsLuminarMobileNode = IsLuminarMobileNodeModel();
                    RaisePropertyChanged(nameof(IsZoomMenuEnabled));
                    break;
            }
        }
        
        /// <summary>
        /// Raises IsZoomMenuEnabled as well, because its getter depends on the block.
        /// </summary>
        private void SetTrialState(bool state)
        {
            IsBlockedByLicense = state;
            RaisePropertyChanged(nameof(IsZoomMenuEnabled));
        }
        
        /// <summary>
        /// Also refreshes the raw zoom-menu flag from the enable model.
        /// </summary>
        private void RaiseZoomCanExecute()
        {
            ZoomCommand.RaiseCanExecuteChanged();
            IsZoomMenuEnabled = _settingsToolbarEnableModel.GetIsZoomCanExecute();
        }

        private void RaiseZoomCommandsCanExecute()
        {
            RaiseZoomInCanExecute();
            RaiseZoomOutCanExecute();
        }

        private void RaiseZoomInCanExecute()
        {
            ZoomInCommand.RaiseCanExecuteChanged();
        }

        private void RaiseZoomOutCanExecute()
        {
            ZoomOutCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Does nothing when there is no image state.
        /// </summary>
        private void RaiseUserMadeAction()
        {
            _renderManager.ImageState?.RaiseUserMadeAction();
        }
        
        private bool IsLuminarMobileNodeModel()
        {
            return _mainContainer.IsCurrentNodeLuminarMobile;
        }
        
        /// <summary>
        /// Detaches from the outgoing catalog's node navigator before the switch.
        /// </summary>
        private void OnCatalogChangingStarted()
        {
            UnsubscribeContainerEvents();
        }

        /// <summary>
        /// Unsubscribes first so the handler is never attached twice. If CatalogChangingStarted
        /// already detached it, the removal has no effect.
        /// </summary>
        private void OnCatalogChanged()
        {
            UnsubscribeContainerEvents();
            SubscribeContainerEvents();
        }

        /// <summary>
        /// Recomputes the tool visibility for the current module and publishes whether zoom is
        /// allowed, false for mobile nodes. It then re-queries all zoom commands.
        /// </summary>
        private void OnCurrentNodeChanged(CatalogNodeModel model)
        {
            OnModuleChanged(NavigationManager.Instance.GetCurrentModule());
            _eventAggregator.GetEvent<ZoomEnabled>().Publish(!IsLuminarMobileNodeModel());
            RaiseZoomCommandsCanExecute();
            RaiseZoomCanExecute();
            
        }
        
        /// <summary>
        /// Skipped when there is no node manager; removing a handler that is not attached has no
        /// effect.
        /// </summary>
        private void UnsubscribeContainerEvents()
        {
            if (_mainContainer.Current?.NodeManager != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged -= OnCurrentNodeChanged;
            }
        }

        private void SubscribeContainerEvents()
        {
            if (_mainContainer.Current?.NodeManager != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;
            }
        }
    }
}
