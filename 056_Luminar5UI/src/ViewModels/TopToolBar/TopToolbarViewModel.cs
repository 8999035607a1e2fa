/*
 * Top toolbar view model that builds its onboarding, export and cloud-import child view models and
 * routes the inherited Save and Cancel commands to whichever generative tool (erase, swap or
 * expand) is the current module. It also points the global tool commands at those three tools and
 * refreshes Save whenever any tool's apply command changes its state. Events from the base class's
 * enable model and from a processing-state model update the enabled flag, the processing animation
 * flag and the right-panel tab buttons. Constructor order matters: the generative fields must be
 * assigned before InitCommand reads them.
 */
namespace Luminar5.UI.ViewModels.TopToolBar;

using Luminar5.UI.ViewModels.Onboarding;

using System;

using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.GLImageView.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Settings;
using Common.Web.Cloud.Interfaces;
using Common.Web.Interfaces;
using Common.Web.Licensing;

using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.TopMenu.ViewModels;
using Luminar.UI.ViewModels.TopToolBar;
using Luminar5.UI.ViewModels.RightPanel;
using Luminar5.UI.ViewModels.RightPanel.Library.Generative;
using Prism.Commands;
using Prism.Events;
using System.Security.Principal;

public class TopToolbarViewModel : TopToolbarViewModelBase
{
    #region Private Fields

    private readonly INavigationManager _navigationManager;

    private readonly ProcessingStateModel _processingStateModel;

    private readonly GenerativeEraseViewModel _generativeEraseViewModel;

    private readonly GenerativeSwapViewModel _generativeSwapViewModel;

    private readonly GenerativeExpandViewModel _generativeExpandViewModel;

    private readonly IGenerativeToolsNavigator _generativeToolsNavigator;

    private readonly IEventAggregator _eventAggregator;

    private readonly MainContainer _mainContainer;

    private PublishViewModel _exportViewModel;

    private bool _isImageProcessingNow;

    private bool _isEnabled;

    private TopMenuViewModel _topMenuViewModel;

    private DelegateCommand _exportPopupCheckedCommand;

    private OnboardingViewModel _onboardingViewModel;

    /// <summary>
    /// Set from IsCurrentModuleGenerative, so it is true for any generative module, not only erase.
    /// </summary>
    private bool _isGenEraseMode;

    private bool _isChineseVersion;
    #endregion Private Fields

    #region Public Properties

    public TopMenuViewModel TopMenuViewModel
    {
        get => _topMenuViewModel;
        set => SetProperty(ref _topMenuViewModel, value);
    }

    public bool IsImageProcessingNow
    {
        get => _isImageProcessingNow;
        set => SetProperty(ref _isImageProcessingNow, value);
    }

    public PublishViewModel ExportViewModel
    {
        get => _exportViewModel;
        set => SetProperty(ref _exportViewModel, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        private set => SetProperty(ref _isEnabled, value);
    }

    /// <summary>
    /// Assigned once in the constructor and never replaced, so it raises no change notification.
    /// </summary>
    public CloudImportViewModel CloudPopupViewModel { get; private set; }

    public OnboardingViewModel OnboardingViewModel
    {
        get => _onboardingViewModel;
        set => SetProperty(ref _onboardingViewModel, value);
    }

    public bool IsGenEraseMode
    {
        get => _isGenEraseMode;
        set => SetProperty(ref _isGenEraseMode, value);
	}

    public bool IsChineseVersion
    {
        get => _isChineseVersion;
        set => SetProperty(ref _isChineseVersion, value);
	}

	public DelegateCommand ExportPopupCheckedCommand => _exportPopupCheckedCommand ?? (_exportPopupCheckedCommand = new DelegateCommand(ExportPopupCheckedExecute));
    #endregion Public Properties

    #region Ctor

    public TopToolbarViewModel(
        MainContainer mainContainer,
        IRenderManager renderManager,
        INavigationManager navigationManager,
        ICommonSettings commonSettings,
        IEventAggregator eventAggregator,
        TopMenuViewModel topMenuViewModel,
        IRightPanelNavigationModel rightPanelNavigationModel,
        ITopBarButtonsStateManager topBarButtonsStateManager,
        ISettingsButtonsStateManager settingsButtonsStateManager,
        IPluginHelper pluginHelper,
        IInstrumentCollapser collapser,
        IHintExecutor hintExecutor,
        IDispatcher dispatcher,
        IWebPagesManager webPagesManager,
        IImageOperationManager historyService,
        ISurveyWebClient surveyWebClient,
        IDialogCreator dialogCreator,
        IExtensionsManager extensionsManager,
        ILicenseChecker licenseChecker,
        GenerativeEraseViewModel generativeEraseViewModel,
        GenerativeSwapViewModel generativeSwapViewModel,
        GenerativeExpandViewModel generativeExpandViewModel,
        IAnalyticsHelper analyticsHelper,
        IGenerativeToolsNavigator generativeToolsNavigator,
        IUpdateDialog updateDialog,
        IApplicationInfo applicationInfo,
        IInternetConnectionMonitor connectionMonitor,
        ICloudDownloadManager cloudDownloadManager,
        GalleryManager galleryManager,
        IRightPanelStateReporter rightPanelStateReporter,
        ICloudSizeNotifier cloudSizeNotifier)
        : base(
            mainContainer,
            renderManager,
            navigationManager,
            eventAggregator,
            rightPanelNavigationModel,
            topBarButtonsStateManager,
            settingsButtonsStateManager,
            pluginHelper,
            collapser,
            hintExecutor,
            dispatcher,
            historyService,
            surveyWebClient,
            extensionsManager,
            licenseChecker,
            analyticsHelper,
            updateDialog)
    {
        // These children are constructed here rather than injected, and they share this toolbar's
        // event aggregator and managers.
        OnboardingViewModel = new OnboardingViewModel(eventAggregator, licenseChecker, applicationInfo);
        ExportViewModel = new PublishViewModel(
            eventAggregator,
            mainContainer,
            commonSettings,
            dispatcher,
            dialogCreator,
            applicationInfo,
            webPagesManager,
            galleryManager,
            licenseChecker,
            extensionsManager);
        // CloudImportViewModel subscribes to the download, connection and catalog events in its
        // own constructor, so it starts reacting as soon as it is built.
        CloudPopupViewModel = new CloudImportViewModel(
            mainContainer, 
            connectionMonitor, 
            cloudDownloadManager ,
            rightPanelStateReporter,
            eventAggregator,
            galleryManager,
            navigationManager,
            cloudSizeNotifier);
        TopMenuViewModel = topMenuViewModel;

        IsChineseVersion = applicationInfo.IsChineseVersion;
        _eventAggregator = eventAggregator;
        _navigationManager = navigationManager;
        _mainContainer = mainContainer;
        _generativeEraseViewModel = generativeEraseViewModel;
        _generativeSwapViewModel = generativeSwapViewModel;
        _generativeExpandViewModel = generativeExpandViewModel;
        _generativeToolsNavigator = generativeToolsNavigator;

        // Starts enabled until the enable model reports otherwise through OnUIEnabledChanged.
        IsEnabled = true;

        _topToolbarEnableModel.UIEnabledChanged += OnUIEnabledChanged;
        _topToolbarEnableModel.RightPanelViewChanged += OnRightPanelViewChanged;
        _topToolbarEnableModel.SelectedImageChanged += OnSelectedImageChanged;

        // Target-typed new creates the ProcessingStateModel from the declared field type.
        _processingStateModel = new(eventAggregator);
        _processingStateModel.ImageProcessingStateChanged += OnImageProcessingStateChanged;

        // A CanExecute change on any of the three apply commands refreshes Save, because
        // SaveCommandCanExecute asks the current tool's apply command.
        _generativeEraseViewModel.ApplyExtension.CanExecuteChanged += OnApplyExtensionCanExecuteChanged;
        _generativeSwapViewModel.ApplyExtension.CanExecuteChanged += OnApplyExtensionCanExecuteChanged;
        _generativeExpandViewModel.ApplyExtension.CanExecuteChanged += OnApplyExtensionCanExecuteChanged;

        // Runs last because it reads the generative fields assigned above.
        InitCommand();
    }

    private void InitCommand()
    {
        // The global erase, swap and expand commands are bound to each tool's EraseCommand, the
        // command each of the three view models exposes.
        ToolsCommandManager toolsCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ToolsCommands;

        toolsCommands.GenErase.ActionExecute = _generativeEraseViewModel.EraseCommand.Execute;
        toolsCommands.GenErase.FunctionCanExecute = _generativeEraseViewModel.EraseCommand.CanExecute;

        toolsCommands.GenSwap.ActionExecute = _generativeSwapViewModel.EraseCommand.Execute;
        toolsCommands.GenSwap.FunctionCanExecute = _generativeSwapViewModel.EraseCommand.CanExecute;

        toolsCommands.GenExpand.ActionExecute = _generativeExpandViewModel.EraseCommand.Execute;
        toolsCommands.GenExpand.FunctionCanExecute = _generativeExpandViewModel.EraseCommand.CanExecute;
    }

    private void OnApplyExtensionCanExecuteChanged(object sender, EventArgs e)
    {
        SaveCommand.RaiseCanExecuteChanged();
	}

    protected override void SaveCommandExecute()
    {
        // Does nothing outside the three generative modules, where GetGenerativeViewModel returns
        // null.
        GetGenerativeViewModel()?.ApplyExtension?.Execute();
    }

	protected override bool SaveCommandCanExecute()
    {
        // Cancel is refreshed each time Save is queried, because whether Cancel is allowed depends
        // on the tool's IsApplying state.
        CancelGenerativeModeCommand.RaiseCanExecuteChanged();
        // Outside a generative module there is no tool to ask, so Save is disabled.
        return GetGenerativeViewModel()?.ApplyExtension?.CanExecute() ?? false;
    }

    protected override bool CancelGenerativeModeCommandCanExecute()
    {
        // Compared with != true, so a null model (no generative module) allows cancel; cancel is
        // blocked only while a tool is applying.
        return GetGenerativeViewModel()?.IsApplying != true;
    }

    protected override void CancelGenerativeModeCommandExecute()
    {
		base.CancelGenerativeModeCommandExecute();

		// Not awaited; leaving generative mode may complete after this method returns.
		_generativeToolsNavigator.ExitGenerativeModeAsync();
    }

    private GenerativeBaseViewModel GetGenerativeViewModel()
    {
        // Only the three generative modules map to a view model; every other module yields null.
        NavigationToViewEnum currentModule = _navigationManager.GetCurrentModule();

        return currentModule switch
        {
            NavigationToViewEnum.GenerativeErase => _generativeEraseViewModel,
            NavigationToViewEnum.GenerativeSwap => _generativeSwapViewModel,
            NavigationToViewEnum.GenerativeExpand => _generativeExpandViewModel,
            _ => null,
        };
    }

    private void ExportPopupCheckedExecute()
    {
        // Hides the version onboarding, then refreshes the export commands so the popup opens in a
        // current state.
        _eventAggregator.GetEvent<HideVersionOnboarding>().Publish();
        ExportViewModel?.UpdateCommandsCanExecute();
    }

    /// <summary>
    /// Opened without a click (the lessons' Export step), the popup is readied as a click readies it.
    /// </summary>
    public override void ShowExportPopup()
    {
        base.ShowExportPopup();
        ExportPopupCheckedExecute();
    }

    #endregion Ctor

    #region Private Methods

    private void OnUIEnabledChanged(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }

    private void OnImageProcessingStateChanged(bool isProcessing)
    {
        // Suppresses the processing animation in the Photoout module even while processing is
        // under way.
        IsImageProcessingNow = isProcessing && CanPerformAnimation();
    }

    private bool CanPerformAnimation()
    {
        return !_navigationManager.IsCurrentModule(NavigationToViewEnum.Photoout);
    }

    #endregion Private Methods

    private void OnSelectedImageChanged()
    {
        RaiseTabButtonsCanExecute();
    }

    private void OnRightPanelViewChanged(NavigationToViewRightPanelEnum navigationToViewRightPanelEnum)
    {
        RaiseTabButtonsCanExecute();
    }

    protected override void OnRightPanelVisibilityChanged(bool isVisible)
    {
        if (!isVisible)
        {
            // With the panel hidden no tab shows as checked; when shown, the last selected panel
            // is checked again.
            IsLibraryModeChecked = false;
            IsDevelopModeChecked = false;
            IsPresetsModeChecked = false;
        }
        else
        {
            SetRightPanelButtonsIsChecked(_selectedRightPanelView);

        }

        // Runs whether the panel was hidden or shown, so IsGenEraseMode tracks the module after
        // every visibility change.
        SetElementsVisibilityForGenEraseMode();
    }

    private void RaiseTabButtonsCanExecute()
    {
        LibraryCommand.RaiseCanExecuteChanged();
        PresetsCommand.RaiseCanExecuteChanged();
        DevelopCommand.RaiseCanExecuteChanged();
    }

    protected override void SetRightPanelButtonsIsChecked(NavigationToViewRightPanelEnum panel)
    {
        // At most one tab is checked; a panel other than these three leaves all of them unchecked.
        IsLibraryModeChecked = panel == NavigationToViewRightPanelEnum.Library;
        IsDevelopModeChecked = panel == NavigationToViewRightPanelEnum.Develop;
        IsPresetsModeChecked = panel == NavigationToViewRightPanelEnum.Presets;
    }

    private void SetElementsVisibilityForGenEraseMode()
    {

        IsGenEraseMode = _navigationManager.IsCurrentModuleGenerative();
    }
}
