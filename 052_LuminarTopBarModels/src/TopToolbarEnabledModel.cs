/*
 * Keeps the top toolbar's enabled and visibility flags in one TopBarButtonsState and passes them
 * on to the view layer as plain .NET events. Prism events, handled on the UI thread, update that
 * state or are forwarded: UI blocking, web screens, panel visibility, navigation and selection.
 * Each module navigation has the buttons state manager recompute the state and then raises every
 * button event in a fixed order. Panel toggles go through the common command mediator, and the
 * GetIs methods read the state for can-execute checks. While onboarding mode is set, module
 * navigation does not recompute the state.
 */
#region using

using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Models.Nodes;
using Prism.Events;

#endregion

namespace Luminar.TopBar.Models;

public class TopToolbarEnabledModel
{
	private readonly MainContainer _mainContainer;
	private readonly INavigationManager _navigationManager;
	private readonly IEventAggregator _eventAggregator;
	private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
	private readonly ITopBarButtonsStateManager _topBarButtonsStateManager;
	private readonly IAccountNavigationManager _accountNavigationManager;
	private ICommonCommandMediatorContainer _mediatorContainer;

	private readonly IPluginHelper _pluginHelper;

	/// <summary>
	/// Shared mutable state. Event handlers, onboarding and the state manager write it, and the
	/// can-execute getters and Raise methods read it.
	/// </summary>
	private TopBarButtonsState _topBarButtonsState;

	public event Action<bool> UIEnabledChanged;
	public event Action<bool> AccountViewChanged;
	public event Action HistoryCanExecuteAction;
	public event Action SelectedImageChanged;
	public event Action<bool> CatalogNavigationEnabledChanged;
	public event Action<bool> LeftPanelVisibilityChangedAction;
	public event Action<bool> RightPanelVisibilityChangedAction;
	public event Action<bool> PanelsViewButtonVisibilityChangedAction;
	public event Action<bool> RightPanelModeButtonsEnabledChanged;
	public event Action<bool> LibraryButtonEnabledChanged;
	public event Action<bool> DevelopButtonEnabledChanged;
	public event Action<bool> SearchButtonVisibilityChanged;
	public event Action<bool> SearchVisibilityChanged;
	public event Action<NavigationToViewRightPanelEnum> RightPanelViewChanged;
	public event Action<NavigationToViewEnum> ViewModuleChanged;

	public event Action CropIsCheckedChanged;

	public TopToolbarEnabledModel(MainContainer mainContainer,
		IPluginHelper pluginHelper,
		INavigationManager navigationManager,
		IEventAggregator eventAggregator,
		IRightPanelNavigationModel rightPanelNavigationModel,
		ITopBarButtonsStateManager topBarButtonsStateManager,
		IAccountNavigationManager accountNavigationManager)
	{
		_pluginHelper = pluginHelper;
		_mainContainer = mainContainer;
		_eventAggregator = eventAggregator;
		_rightPanelNavigationModel = rightPanelNavigationModel;
		_navigationManager = navigationManager;
		_topBarButtonsStateManager = topBarButtonsStateManager;
		_accountNavigationManager = accountNavigationManager;
		Init();
	}

	public void ShowDevelop() => ChangeRightPanelVisibility(true, NavigationToViewRightPanelEnum.Develop);

	public void RightPanelIsVisibleChanged()
	{
		_mediatorContainer.PanelsVisibilityCommands.RightPanelVisibilityChange.Execute();
	}

	public void StripePanelIsVisibleChanged()
	{
		_mediatorContainer.PanelsVisibilityCommands.FilmStripVisibilityChange.Execute();
	}

	/// <summary>
	/// Sets the right panel view first, then runs the visibility command only when the cached flag
	/// differs from the wanted one, so the command acts as a toggle. For example, ShowDevelop with
	/// the panel hidden runs it once, and with the panel already visible it only switches the view.
	/// The filters panel is always told to hide.
	/// </summary>
	private void ChangeRightPanelVisibility(bool isVisible, NavigationToViewRightPanelEnum navigationMode)
	{
		_rightPanelNavigationModel.SetView(navigationMode);
		if (_topBarButtonsState.IsRightPanelVisible != isVisible)
		{
			_mediatorContainer.PanelsVisibilityCommands.RightPanelVisibilityChange.Execute();
		}

		_eventAggregator.GetEvent<FiltersPanelVisibilityChanged>().Publish(false);
	}

	public bool GetIsShareCanExecute()
	{
		return _topBarButtonsState.IsEnabledShare;
	}
		
	public bool GetIsSearchCanExecute()
	{
		return _topBarButtonsState.IsSearchButtonVisible;
	}

	public bool GetIsFullScreenModeCanExecute()
	{
		return _topBarButtonsState.IsFullScreenEnabled;
	}

	/// <summary>
	/// The range patterns depend on the declared order of NavigationToViewEnum. Any module from
	/// LibraryView to ToolView, from DevelopModule to EditView, or Account returns false. Any other
	/// module returns true only outside account mode.
	/// </summary>
	public bool GetAdjustersCommandCanExecute()
	{
		if (_navigationManager.GetCurrentModule() is >= NavigationToViewEnum.LibraryView and <= NavigationToViewEnum.ToolView
			    or >= NavigationToViewEnum.DevelopModule and <= NavigationToViewEnum.EditView or NavigationToViewEnum.Account)
		{
			return false;
		}

		return !_accountNavigationManager.IsAccountMode();
	}

	public bool GetIsCurrentNodeTrash()
	{
		return _mainContainer.Current.NodeManager.NodeNavigator?.IsCurrentNodeTrash == true;
	}

	private void Init()
	{
		// The state must exist before the subscriptions below, because their handlers write into
		// it.
		_topBarButtonsState = new();
		_mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

		_eventAggregator.GetEvent<BlockUI>().Subscribe(OnBlockUI, ThreadOption.UIThread);
		_eventAggregator.GetEvent<UnblockUI>().Subscribe(OnUnblockUI, ThreadOption.UIThread);
		_eventAggregator.GetEvent<ShowWebScreen>().Subscribe(OnShowWebView, ThreadOption.UIThread);
		_eventAggregator.GetEvent<HideWebScreen>().Subscribe(OnUnblockUI, ThreadOption.UIThread);
		_eventAggregator.GetEvent<NavigationToAccountModuleEvent>().Subscribe(OnAccountViewChanged, ThreadOption.UIThread);
		_eventAggregator.GetEvent<FilmStripVisibilityChanged>().Subscribe(OnLeftPanelVisibilityChanged, ThreadOption.UIThread);
		_eventAggregator.GetEvent<RightPanelVisibilityChanged>().Subscribe(OnRightPanelVisibleChangedEvent, ThreadOption.UIThread);
		_eventAggregator.GetEvent<SearchDialogVisibilityChanged>().Subscribe(OnSearchVisibilityChanged, ThreadOption.UIThread);
		_eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Subscribe(OnRightPanelModuleChanged, ThreadOption.UIThread);
		_eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged, ThreadOption.UIThread);
		_eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.UIThread);
		// The extra true keeps a strong reference to this handler, while the other subscriptions
		// use Prism's default weak reference.
		_eventAggregator.GetEvent<SelectedNodeModelChanged>().Subscribe(OnSelectedNodeModelChanged, ThreadOption.UIThread, true);
		CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>()
		 .ContentCommands.FullScreen.FunctionCanExecute = GetIsFullScreenModeCanExecute;

		// Applies the state for the module that is already current, since a navigation event
		// raised before construction was not observed.
		OnNavigationToModule(_navigationManager.GetCurrentModule());
	}

	private void OnAccountViewChanged(NavigationToAccountViewEnum accountViewEnum)
	{
		AccountViewChanged?.Invoke(accountViewEnum != NavigationToAccountViewEnum.None);
	}

	/// <summary>
	/// Posts a full refresh of all button events through the dispatcher. A null dispatcher skips
	/// it.
	/// </summary>
	public void Initialize(IDispatcher containerUiDispatcher)
	{
		containerUiDispatcher?.InvokeAsync(RaiseAllButtonsCanExecute);
	}

	private void RaiseUIEnabledChanged(bool uiEnabled)
	{
		UIEnabledChanged?.Invoke(uiEnabled);
	}

	/// <summary>
	/// Turning onboarding on clears the listed flags and raises everything at once. Turning it off
	/// only clears the mode flag, so the buttons stay disabled until the next module navigation
	/// recomputes them.
	/// </summary>
	public void SetEnabledForOnboarding(bool isOnboardingMode)
	{
		_topBarButtonsState.IsOnboardingMode = isOnboardingMode;
		if (isOnboardingMode)
		{
			_topBarButtonsState.IsCropButtonVisible = false;
			_topBarButtonsState.IsEnabledCrop = false;
			_topBarButtonsState.IsFullScreenEnabled = false;
			_topBarButtonsState.IsCatalogNavigationEnabled = false;
			_topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
			_topBarButtonsState.IsLibraryPanelChangeEnabled = false;
			_topBarButtonsState.IsPanelsViewButtonVisible = false;

			_topBarButtonsState.IsEnabledShare = false;
			RaiseAllButtonsCanExecute();
		}
	}

	/// <summary>
	/// Does nothing during onboarding, so the state manager cannot re-enable buttons that
	/// onboarding turned off. Otherwise the shared state goes to the manager together with the
	/// Photoshop plugin flag, and then the crop and button events fire.
	/// </summary>
	private void RaiseAllEnabledByModuleChanged(NavigationToViewEnum view, TopBarButtonsState topBarEnabled)
	{
		if (topBarEnabled.IsOnboardingMode)
		{
			return;
		}

		_topBarButtonsStateManager.SetState(view, topBarEnabled, _pluginHelper.IsPhotoshopPlugin());
		CropIsCheckedChanged?.Invoke();
		RaiseAllButtonsCanExecute();
	}

	/// <summary>
	/// The screen type is ignored, because every web screen disables the UI. HideWebScreen is
	/// routed to OnUnblockUI, so hiding the web screen enables it again.
	/// </summary>
	private void OnShowWebView(WebScreenType type)
	{
		RaiseUIEnabledChanged(false);
	}

	private void OnBlockUI()
	{
		RaiseUIEnabledChanged(false);
	}

	private void OnUnblockUI()
	{
		RaiseUIEnabledChanged(true);
	}

	private void OnNavigationToModule(NavigationToViewEnum view)
	{
		RaiseAllEnabledByModuleChanged(view, _topBarButtonsState);
		ViewModuleChanged?.Invoke(view);
	}

	private void OnSelectedNodeModelChanged(CatalogNodeModel currentNode)
	{
		RaiseDevelopButtonEnabledChanged();
	}

	private void OnLeftPanelVisibilityChanged(bool isVisible)
	{
		_topBarButtonsState.IsLeftPanelVisible = isVisible;
		LeftPanelVisibilityChangedAction?.Invoke(isVisible);
	}

	private void OnRightPanelVisibleChangedEvent(bool isVisible)
	{
		_topBarButtonsState.IsRightPanelVisible = isVisible;
		RightPanelVisibilityChangedAction?.Invoke(isVisible);
	}

	private void OnSearchVisibilityChanged(bool isVisible)
	{
		RaiseSearchVisibilityChanged(isVisible);
	}

	private void OnRightPanelModuleChanged(NavigationToViewRightPanelEnum view)
	{
		RightPanelViewChanged?.Invoke(view);
	}

	/// <summary>
	/// Share follows whether an image is selected. The Develop event fires only when an image is
	/// selected, and is true for an accessible non-video file. With no selection, the last Develop
	/// value stays.
	/// </summary>
	private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
	{
		bool isSelectedImage = parameters?.SelectedModel != null;
		_topBarButtonsState.IsEnabledShare = isSelectedImage;
		if (isSelectedImage)
		{
			DevelopButtonEnabledChanged?.Invoke(!parameters.SelectedModel.IsVideo && parameters.SelectedModel.GetIsPathAccessible());
		}

		RaiseSelectedImageChanged();
	}

	private void RaisePanelsViewButtonVisibilityChanged()
	{
		// Plugin mode hides the button even when the state marks it visible.
		bool isVisible = _topBarButtonsState.IsPanelsViewButtonVisible && !_pluginHelper.IsPluginMode;
		PanelsViewButtonVisibilityChangedAction?.Invoke(isVisible);
	}

	private void RaiseCatalogNavigationEnabledChanged()
	{
		CatalogNavigationEnabledChanged?.Invoke(_topBarButtonsState.IsCatalogNavigationEnabled);
	}

	private void RaiseSearchButtonVisibilityChanged()
	{
		SearchButtonVisibilityChanged?.Invoke(GetIsSearchCanExecute());
	}

	/// <summary>
	/// Writes the cached value back and raises the left panel event again, so new listeners get the
	/// current visibility.
	/// </summary>
	private void RaiseLeftPanelVisibilityChanged()
	{
		OnLeftPanelVisibilityChanged(_topBarButtonsState.IsLeftPanelVisible);
	}

	private void RaiseRightPanelModeButtonsEnabledChanged()
	{
		RightPanelModeButtonsEnabledChanged?.Invoke(_topBarButtonsState.IsRightPanelModuleChangeEnabled);
		LibraryButtonEnabledChanged?.Invoke(_topBarButtonsState.IsLibraryPanelChangeEnabled);
		RaiseDevelopButtonEnabledChanged();
	}

	private void RaiseDevelopButtonEnabledChanged()
	{
		// Guards against a null Current. As in GetIsCurrentNodeTrash, a null navigator yields
		// false.
		bool isCurrentNodeTrash = (_mainContainer.Current != null && _mainContainer.Current.NodeManager.NodeNavigator?.IsCurrentNodeTrash == true);
		// Develop needs right panel module changes enabled and a current node outside the trash.
		bool isDevelopButtonEnabled = _topBarButtonsState.IsRightPanelModuleChangeEnabled && !isCurrentNodeTrash;
		DevelopButtonEnabledChanged?.Invoke(isDevelopButtonEnabled);
	}

	private void RaiseSelectedImageChanged()
	{
		SelectedImageChanged?.Invoke();
	}

	private void RaiseSearchVisibilityChanged(bool isVisible)
	{
		SearchVisibilityChanged?.Invoke(isVisible);
	}

	/// <summary>
	/// History listeners are notified last, after every flag event has been raised.
	/// </summary>
	private void RaiseAllButtonsCanExecute()
	{
		RaiseCatalogNavigationEnabledChanged();
		RaiseSearchButtonVisibilityChanged();
		RaisePanelsViewButtonVisibilityChanged();
		RaiseLeftPanelVisibilityChanged();
		RaiseRightPanelModeButtonsEnabledChanged();
		HistoryCanExecuteAction?.Invoke();
	}
}
