/*
 * Backs the main-content attributes panel. It exposes visibility flags derived from the selected
 * catalog node, plugin mode and tutorial state, plus a tab index that switches between the gallery
 * and the single-image view, zoom commands and a library-panel toggle. The constructor hooks
 * left-panel mode and catalog-change events. Init must run before any zoom command is used: it
 * hooks image loading, stripe changes and module navigation, and installs the zoom menu. Zoom
 * requests from this panel's commands and from the shared gallery command manager all go to
 * ZoomMenuViewModel, then refresh the in and out commands. When the catalog is replaced, the
 * node-change handler moves from the old navigator to the new one.
 */
using System.Threading.Tasks;
using Common.Infrastructure.Commands;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.MVVM;
using Common.UI.Converters;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.MainContent;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Mediators;
using Luminar.UI.Interfaces;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.BottomPanel;
using Prism.Commands;
using Prism.Events;

namespace Luminar.UI.ViewModels.MainContent;

public class AttributesPanelViewModel : ObservableItem
{
   #region Fields

   /// <summary>
   /// Tab indices bound to the view: 0 is the catalog (gallery) tab and 1 is the single-image tab.
   /// </summary>
   private const int CatalogTabIndex = 0;
   private const int SivTabIndex = 1;
   /// <summary>
   /// Milliseconds waited before navigating after a tab change.
   /// </summary>
   private const int AnimationDelay = 300;

   private readonly BaseMainContentModel _model;
   private readonly INavigationModel _navigationModel;
   private readonly MainContainer _mainContainer;
   private readonly IPluginHelper _pluginHelper;
   private readonly ILeftPanelToggleService _leftPanelToggleService;
   private readonly ILeftPanelNavigationModel _leftPanelNavigationModel;
   private readonly IEventAggregator _eventAggregator;
   private readonly GalleryModel _galleryModel;
   private readonly ZoomGalleryMenuValuesViewModel _zoomGalleryMenuValuesViewModel;

   private object _stripeViewModel;
   /// <summary>
   /// Node last reported by the current catalog's navigator; null until the first node change.
   /// </summary>
   private CatalogNodeModel _currentNodeModel;
   private ImageSettingsViewModel _imageSettingsViewModel;
   private IZoomMenuViewModel _zoomMenuViewModel;
   private FilterAndSortViewModel _filterAndSortViewModel;

   private bool _isPluginMode;
   private bool _isLeftPanelOpen;
   private int _currentViewTabIndex;

   private DelegateCommand _zoomInCommand;
   private DelegateCommand _zoomOutCommand;
   private DelegateCommand _zoomCommand;
   private DelegateCommand _showLibraryPanelCommand;
   private GalleryCommandManager _galleryCommands;

   #endregion

   #region VM Properties

   /// <summary>
   /// Indicatese if the Image Attributes route should be shown.
   /// </summary>
   public bool IsImageAttributesVisible => GetIsImageAttributesVisible();

   /// <summary>
   /// Computed on each read, so OnModuleChanged must raise it before bindings see a new value.
   /// </summary>
   public bool IsInGallery => GetIsInGallery();

   public bool IsGuidedTutorial => _mainContainer.SelectedModel?.IsGuidedTutorial ?? false;
   /// <summary>
   /// Image settings are shown when there are images or a guided tutorial is running.
   /// </summary>
   public bool IsImageSettingsVisible => HasImages || IsGuidedTutorial;
   public bool HasImages
   {
      get
      {
         // Plugin mode always counts as having images. Otherwise a node with visible images
         // counts, and failing that the node's HasImages decides; with no known node the result is
         // false.
         if (IsPluginMode || _currentNodeModel?.HasVisibleImages() == true)
         {
            return true;
         }

         return _currentNodeModel?.HasImages() ?? false;
      }
   }
   public bool IsPluginMode
   {
      get => _isPluginMode;
      set => SetProperty(ref _isPluginMode, value);
   }
   public bool IsLeftPanelOpen
   {
      get => _isLeftPanelOpen;
      set => SetProperty(ref _isLeftPanelOpen, value);
   }

   public int CurrentViewTabIndex
   {
      get => _currentViewTabIndex;
      set
      {
         SetProperty(ref _currentViewTabIndex, value);
         // Navigation starts on every set without being awaited, even when the value is unchanged;
         // NavigateToTabAsync acts only when the index differs from the current module.
         NavigateToTabAsync(value).DontAwaitLogError();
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

   public IZoomMenuViewModel ZoomMenuViewModel
   {
      get => _zoomMenuViewModel;
      set => SetProperty(ref _zoomMenuViewModel, value);
   }

   public FilterAndSortViewModel FilterAndSortViewModel
   {
      get => _filterAndSortViewModel;
      set => SetProperty(ref _filterAndSortViewModel, value);
   }

   public DelegateCommand ZoomCommand => _zoomCommand ??= new DelegateCommand(ZoomCommandExecute, ZoomCommandCanExecute);
   public DelegateCommand ZoomInCommand => _zoomInCommand ??= new DelegateCommand(ZoomInCommandExecute, ZoomInCommandCanExecute);
   public DelegateCommand ZoomOutCommand => _zoomOutCommand ??= new DelegateCommand(ZoomOutCommandExecute, ZoomOutCommandCanExecute);

   public DelegateCommand ShowLibraryPanelCommand =>
      _showLibraryPanelCommand ??= new DelegateCommand(ShowLibraryPanelCommandExecute);

   #endregion

   #region Constructor

   public AttributesPanelViewModel(BaseMainContentModel model, INavigationModel navigationModel, MainContainer mainContainer,
      IPluginHelper pluginHelper, ILeftPanelToggleService leftPanelToggleService, ILeftPanelNavigationModel leftPanelNavigationModel,
      IEventAggregator eventAggregator, GalleryModel galleryModel, IDAMStateSettings settings,
      IFilterMenuItemsCollection filterSettingsMenuItems, ImageSettingsViewModel imageSettingsViewModel, IRawJpgPairManager rawJpgPairManager,
      IEventMediatorContainer eventMediatorContainer)
   {
      _model = model;
      _navigationModel = navigationModel;
      _mainContainer = mainContainer;
      _pluginHelper = pluginHelper;
      _leftPanelToggleService = leftPanelToggleService;
      _leftPanelNavigationModel = leftPanelNavigationModel;
      _eventAggregator = eventAggregator;
      _galleryModel = galleryModel;

      // The initial state is read once here; after that OnLeftPanelModeChanged keeps it in step.
      IsLeftPanelOpen = _leftPanelNavigationModel.IsCurrentMode(NavigationToViewLeftPanelEnum.Catalog);
      _leftPanelNavigationModel.CurrentModeChanged += OnLeftPanelModeChanged;
      IsPluginMode = pluginHelper.IsPluginMode;
      ImageSettingsViewModel = imageSettingsViewModel;

      FilterAndSortViewModel = new FilterAndSortViewModel(filterSettingsMenuItems, rawJpgPairManager, eventMediatorContainer);
      _zoomGalleryMenuValuesViewModel = new ZoomGalleryMenuValuesViewModel(settings, eventAggregator);

      _mainContainer.CatalogChanged += OnCatalogChanged;
      _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
      // Subscribes to the node navigator of whatever catalog is current now. With no catalog yet,
      // OnCatalogChanged subscribes later.
      SubscribeContainerEvents();
   }

   #endregion

   public void Init()
   {
      _model.ImageLoadStateChanged += OnImageLoadStateChanged;
      _navigationModel.CurrentStripeViewModelChanged += OnCurrentStripeViewModelChanged;
      _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnModuleChanged, ThreadOption.UIThread);

      // The gallery command manager's zoom actions are pointed at this view model, so zoom invoked
      // through the shared commands takes the same path as the panel buttons.
      var commandMediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

      _galleryCommands = commandMediator.GalleryCommands;
      _galleryCommands.ZoomIn.ActionExecute = ZoomInCommandExecute;
      _galleryCommands.ZoomOut.ActionExecute = ZoomOutCommandExecute;
      _galleryCommands.ZoomIn.FunctionCanExecute = ZoomInCommandCanExecute;
      _galleryCommands.ZoomOut.FunctionCanExecute = ZoomOutCommandCanExecute;

      // Zoom values chosen in the menu are forwarded to the gallery model.
      _zoomGalleryMenuValuesViewModel.Zoom += _galleryModel.GalleryZoomValueChange;
      // Until this line ZoomMenuViewModel is null, and the zoom command handlers dereference it.
      ZoomMenuViewModel = _zoomGalleryMenuValuesViewModel;
   }

   private void OnModuleChanged(NavigationToViewEnum view)
   {
      // IsInGallery is raised first, then read to pick the tab: 0 in the gallery and 1 anywhere
      // else.
      RaisePropertyChanged(nameof(IsInGallery));
      CurrentViewTabIndex = IsInGallery ? CatalogTabIndex : SivTabIndex;
   }

   private void OnImageLoadStateChanged()
   {
      // These properties are computed rather than stored, so they are raised whenever image
      // loading changes their inputs.
      RaisePropertyChanged(nameof(IsImageAttributesVisible));
      RaisePropertyChanged(nameof(HasImages));
      RaisePropertyChanged(nameof(IsGuidedTutorial));
      RaisePropertyChanged(nameof(IsImageSettingsVisible));
   }

   private void OnCurrentStripeViewModelChanged(object stripeDataContext)
   {
      StripeViewModel = stripeDataContext;
   }

   private void OnCurrentNodeChanged(CatalogNodeModel model)
   {
      // The node is stored before the computed properties are raised, because their getters read
      // it.
      _currentNodeModel = model;

      RaisePropertyChanged(nameof(IsImageAttributesVisible));
      RaisePropertyChanged(nameof(HasImages));
      RaisePropertyChanged(nameof(IsGuidedTutorial));
      RaisePropertyChanged(nameof(IsImageSettingsVisible));

      // Filter and sort settings follow the new node; a null node keeps the previous settings.
      if (model is not null)
      {
         FilterAndSortViewModel.UpdateSettingsFromNode(model);
      }
   }

   private void OnCatalogChangingStarted()
   {
      // The old catalog's navigator is released before the switch, so its node changes stop
      // reaching this panel.
      UnsubscribeContainerEvents();
   }

   private void OnCatalogChanged()
   {
      // Unsubscribing first keeps the handler from being attached twice to the same navigator.
      UnsubscribeContainerEvents();
      SubscribeContainerEvents();
   }

   private void UnsubscribeContainerEvents()
   {
      if (_mainContainer.Current is not null)
      {
         _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged -= OnCurrentNodeChanged;
      }
   }

   private void SubscribeContainerEvents()
   {
      if (_mainContainer.Current is not null)
      {
         _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;
      }
   }

   private bool GetIsImageAttributesVisible()
   {
      // A null selected model is not equal to false, so the attributes are hidden then. They are
      // also hidden in plugin mode and when IsCurrentNodeLuminarMobile is set.
      return _mainContainer.SelectedModel?.IsImageTutorial == false &&
             !IsPluginMode &&
             !_mainContainer.IsCurrentNodeLuminarMobile;
   }

   private bool GetIsInGallery() => NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery);

   private async Task NavigateToTabAsync(int index)
   {
      // The when clauses let each case act only when the current module differs from the tab, so
      // setting the index from OnModuleChanged does not navigate again. Example: entering the
      // gallery sets index 0 while the gallery is current, so case 0 is skipped.
      switch (index)
      {
         case CatalogTabIndex when !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery):
            // Waits AnimationDelay (300 ms) before navigating, then reports the opened view to
            // analytics.
            await Task.Delay(AnimationDelay);
            _galleryCommands.NavigateToGalleryView.Execute();
            Analytics.Send(AnalyticsEventsEnum.OpenCatalog);
            break;

         case SivTabIndex when NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Gallery):
            await Task.Delay(AnimationDelay);
            _galleryCommands.NavigateToSingleImageView.Execute();
            Analytics.Send(AnalyticsEventsEnum.OpenEdit);
            break;
      }
   }

   #region ZoomCommands

   /// <summary>
   /// These forward to ZoomMenuViewModel and need Init to have run.
   /// </summary>
   private bool ZoomCommandCanExecute() => ZoomMenuViewModel.ZoomCommandCanExecute();

   private bool ZoomOutCommandCanExecute() => ZoomMenuViewModel.ZoomOutCommandCanExecute();

   private bool ZoomInCommandCanExecute() => ZoomMenuViewModel.ZoomInCommandCanExecute();

   private void ZoomCommandExecute()
   {
      ZoomMenuViewModel.ZoomCommandExecute();
      // After each zoom step the in and out commands re-query whether they can run.
      RaiseZoomCommandsCanExecute();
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

   private void RaiseZoomCommandsCanExecute()
   {
      // View zoom commands will update themselves based on the property binding
      ZoomInCommand.RaiseCanExecuteChanged();
      ZoomOutCommand.RaiseCanExecuteChanged();
   }
   #endregion

   private void ShowLibraryPanelCommandExecute()
   {
      // Read before toggling, so analytics report the state being left: an open panel sends
      // ToggleOff.
      var isOpen = IsLeftPanelOpen;

      _leftPanelToggleService.ToggleCatalogPanel();
      Analytics.Send(isOpen ? AnalyticsEventsEnum.ToggleOff : AnalyticsEventsEnum.ToggleOn);
   }

   private void OnLeftPanelModeChanged(NavigationToViewLeftPanelEnum view)
   {
      // Only the Catalog mode counts as an open library panel; any other mode marks it closed.
      IsLeftPanelOpen = view == NavigationToViewLeftPanelEnum.Catalog;
   }
}
