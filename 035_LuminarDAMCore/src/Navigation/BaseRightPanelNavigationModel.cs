using System.Threading.Tasks;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Navigation;
using Common.Infrastructure.Mediators;
using Prism.Events;
using Common.Web.Licensing;
using ViewModesEnum = Common.Infrastructure.Enums.ViewModesEnum;


namespace Luminar.DAM.Core.Navigation;

/// <summary>
/// A base navigation model for the right panel, that handles shared logic between various right panels.
/// </summary>
public abstract class BaseRightPanelNavigationModel : IRightPanelNavigationModel, IRightPanelStateReporter
{
    private readonly IEventAggregator _eventAggregator;
    private readonly ICommonCommandMediatorContainer _mediatorContainer;
    private readonly ILockedToolsHelper _lockedToolsHelper;
    private readonly IDispatcher _dispatcher;
    private readonly MainContainer _mainContainer;
    private readonly ILicenseChecker _licenseChecker;

    private IView _currentView;
    private NavigationToViewRightPanelEnum _currentPanel;
    private bool _isVisible = true;

    /// <summary>
    /// Occurs when the current view has changed.
    /// </summary>
    public event Action<IView> CurrentViewChanged;

    /// <summary>
    /// Occurs when the default view is navigated to.
    /// </summary>
    public event Action DefaultViewNavigated;

    public event Action SetEditsView;
    public event Action SetToolsView;
    public event Action SelectCurrentEditInEditsView;
    public event Action ShowLayerProperties;

    protected BaseRightPanelNavigationModel(
        ILockedToolsHelper lockedToolsHelper,
        IDispatcher dispatcher,
        MainContainer mainContainer,
        ILicenseChecker licenseChecker)
    {
        _eventAggregator = EventContainer.EventInstance.EventAggregator;
        _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
        _lockedToolsHelper = lockedToolsHelper;
        _dispatcher = dispatcher;
        _mainContainer = mainContainer;
        _licenseChecker = licenseChecker;

        _licenseChecker.IsLiteVersionChanged += OnIsLiteVersionChanged;

        // The top toolbar's library, edit and presets buttons switch this panel.
        var panelsVisibilityCommands = _mediatorContainer.PanelsVisibilityCommands;
        panelsVisibilityCommands.ShowLibrary.ActionExecute = () => SetView(NavigationToViewRightPanelEnum.Library);
        panelsVisibilityCommands.ShowEdit.ActionExecute = () => SetView(NavigationToViewRightPanelEnum.Edit);
        panelsVisibilityCommands.ShowPresets.ActionExecute = () => SetView(NavigationToViewRightPanelEnum.Presets);
        // Save as Preset: the presets panel on the user's own presets.
        panelsVisibilityCommands.ShowUserPresets.ActionExecute = () =>
        {
            SetView(NavigationToViewRightPanelEnum.Presets);
            _eventAggregator.GetEvent<NavigationToTemplates>().Publish();
        };
        // The right panel's show/hide toggle; the main content shows the panel of the current mode.
        panelsVisibilityCommands.RightPanelVisibilityChange.ActionExecute = () =>
        {
            _isVisible = !_isVisible;
            PublishVisibility();
        };
    }

    /// <summary>
    /// Sets edits panel to SettingsProvider.DamSettings.SelectedRightPanelView.
    /// </summary>
    public void SetSettingsView()
    {
        NavigationToViewRightPanelEnum mode = SettingsProvider.DAMSettings.SelectedRightPanelView;

        // The stored view is replaced by the default view when the tools view is asked for in the
        // gallery, when no image is selected, when locked tools would need a dialog, or when the
        // selected image can't be reached.
        if (IsInGallery() && mode == NavigationToViewRightPanelEnum.ToolsView ||
            IsNoImageSelected() ||
            LockedToolsDialogShouldBeShown(mode) ||
            IsSelectedImageLost())
        {
            mode = NavigationToViewRightPanelEnum.DefaultView;
        }

        SetView(mode);
    }

    /// <summary>
    /// Checks if the current right panel mode is equal to the provided mode.
    /// </summary>
    /// <param name="mode">The mode to check against the current mode.</param>
    /// <returns><c>true</c> if the current mode matches the provided mode; otherwise, <c>false</c>.</returns>
    public bool IsCurrentMode(NavigationToViewRightPanelEnum mode) =>
        _currentPanel == mode;

    /// <summary>
    /// Sets to right panel mode to specified view.
    /// </summary>
    /// <param name="mode">The mode to set.</param>
    public void SetView(NavigationToViewRightPanelEnum mode)
    {
        // Lite licenses can't use cross-device editing, so that request falls back to the tools
        // view.
        NavigationToViewRightPanelEnum newPanel = mode == NavigationToViewRightPanelEnum.CrossDeviceEditing
                                                       && _licenseChecker.IsLiteVersion 
                                                      ? NavigationToViewRightPanelEnum.ToolsView 
                                                      : mode;
        
        // The switch runs through the dispatcher, so callers on any thread can use this method.
        // Exceptions are only logged, so a failed switch leaves the previous view showing and the
        // caller is not told.
        _dispatcher.Invoke(async () =>
        {
            try
            {
                await SetCurrentViewAsync(newPanel);
            }
            catch (Exception e)
            {
                Log.Warning("Can't SetCurrentViewAsync", e);
            }
        });
    }

    /// <summary>
    /// Sets to right panel mode to the default (no image selected) view.
    /// </summary>
    public void SetDefaultView() =>
        SetView(NavigationToViewRightPanelEnum.DefaultView);

    /// <summary>
    /// Shows Edits view.
    /// </summary>
    public void ShowEditsView()
    {
        SetEditsView?.Invoke();
    }

    /// <summary>
    /// Shows Tools view.
    /// </summary>
    public void ShowToolsView()
    {
        SetToolsView?.Invoke();
    }

    /// <summary>
    /// Selects current effect in EditsView. If effect is recipe, selects its first child.
    /// </summary>
    public void ShowCurrentEditInEditsView()
    {
        SelectCurrentEditInEditsView?.Invoke();
    }

    /// <summary>
    /// Shows layer properites
    /// </summary>
    public void ShowLayerPropertiesView()
    {
        if (_currentPanel == NavigationToViewRightPanelEnum.ToolsView)
        {
            ShowLayerProperties?.Invoke();
        }
    }

    /// <summary>
    /// Gallery state and the previous panel are read before any field changes, because
    /// RaiseLoadImage needs the values from before the switch.
    /// </summary>
    private async Task SetCurrentViewAsync(NavigationToViewRightPanelEnum rightPanelMode)
    {
        bool isNavigateFromGallery = IsInGallery();
        NavigationToViewRightPanelEnum previousPanel = _currentPanel;
        IView currentRightPanelView = GetView(rightPanelMode);
        // Asking for the view that is already showing does nothing, except for the default view
        // outside the gallery, which still raises its event and republishes the panel.
        if (!ReferenceEquals(_currentView, currentRightPanelView))
        {
            if (rightPanelMode != NavigationToViewRightPanelEnum.ToolsView)
            {
                // Brush mode belongs to the tools view only, so any other target leaves it first.
                await NavigationManager.Instance.ExitBrushModeAsync();
            }

            if (rightPanelMode == NavigationToViewRightPanelEnum.DefaultView)
            {
                RaiseNavigateToDefaultView();
            }

            // The fields are set before CurrentViewChanged and the publish, so handlers that call
            // IsCurrentMode see the new panel.
            _currentView = currentRightPanelView;
            _currentPanel = rightPanelMode;

            CurrentViewChanged?.Invoke(currentRightPanelView);

            RaiseLoadImage(previousPanel, isNavigateFromGallery);

            // The layers panel follows this event, so it has to be published after _currentPanel
            // is set.
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(_currentPanel);
        }
        else if (rightPanelMode == NavigationToViewRightPanelEnum.DefaultView &&
                 !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery))
        {
            RaiseNavigateToDefaultView();
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(_currentPanel);
        }

        // The main content shows the panels of the current mode (the library's at start, when the
        // library gives no view and nothing above is published).
        PublishVisibility();
    }

    /// <summary>
    /// Returns appropriate instance of IView for the specified right panel mode.
    /// </summary>
    /// <param name="rightPanelMode">The mode that determines which view to return.</param>
    /// <returns>The appropriate view for the specified right panel mode.</returns>
    protected abstract IView GetView(NavigationToViewRightPanelEnum rightPanelMode);

    private void RaiseLoadImage(NavigationToViewRightPanelEnum previousPanel,
        bool isNavigateFromGallery)
    {
        // An image is opened only when arriving from the gallery or from the empty default view,
        // and only for panels that edit an image. Switching between editing panels does not reload
        // it.
        if (isNavigateFromGallery || previousPanel == NavigationToViewRightPanelEnum.DefaultView)
        {
            if (_currentPanel == NavigationToViewRightPanelEnum.ToolsView ||
                _currentPanel == NavigationToViewRightPanelEnum.CrossDeviceEditing)
            {
                _mediatorContainer?.FilesCommands?.Open?.Execute();
            }
        }
    }

    private void PublishVisibility()
    {
        _eventAggregator.GetEvent<RightPanelVisibilityChanged>().Publish(_isVisible);
        _eventAggregator.GetEvent<LibraryRightPanelVisibilityChanged>().Publish(new LibraryRightPanelVisibilityArgs(
            _isVisible && IsCurrentMode(NavigationToViewRightPanelEnum.Library), true));
    }

    private void RaiseNavigateToDefaultView()
    {
        DefaultViewNavigated?.Invoke();
    }

    private static bool IsInGallery()
    {
        // The "gallery" check tests for the DAM module, while the branch in SetCurrentViewAsync
        // tests for NavigationToViewEnum.Gallery.
        return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.DAM);
    }

    private static bool IsNoImageSelected()
    {
        return string.IsNullOrEmpty(SettingsProvider.DAMSettings.SelectedDocumentGuid);
    }

    /// <summary>
    /// This returns true, meaning the image is lost, when the mode is not ImageView or the guid
    /// isn't in the cache. Only an image that is cached and reachable counts as present.
    /// </summary>
    private bool IsSelectedImageLost()
    {
        if (SettingsProvider.DAMSettings.SelectedViewMode == ViewModesEnum.ImageView)
        {
            string selectedImageGuid = SettingsProvider.DAMSettings.SelectedDocumentGuid;

            if (_mainContainer.Current.Storage.ImageCache.TryGetImageModelByGuid(selectedImageGuid, out IDAMImageModel imageModel))
            {
                return !imageModel.GetIsPathAccessible();
            }
        }
        
        return true;
    }

    private bool LockedToolsDialogShouldBeShown(
        NavigationToViewRightPanelEnum rightPanelMode) => 
        rightPanelMode == NavigationToViewRightPanelEnum.ToolsView && 
        !SettingsProvider.DAMSettings.AlwaysApplyWithoutProOnEdit &&
        _lockedToolsHelper.CurrentStateHasLockedTools(true);

    /// <summary>
    /// If the license drops to Lite while cross-device editing is open, the panel is moved to the
    /// tools view.
    /// </summary>
    private void OnIsLiteVersionChanged(bool isLiteVersion)
    {
        if (isLiteVersion && _currentPanel == NavigationToViewRightPanelEnum.CrossDeviceEditing)
        {
            SetView(NavigationToViewRightPanelEnum.ToolsView);
        }
    }
}
