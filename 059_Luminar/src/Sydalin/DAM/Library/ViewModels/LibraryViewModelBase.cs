/*
 * Builds the navigation tree for the photo library as three roots in a fixed order: a Shortcuts
 * node holding the smart-filter entries, an Albums root and a Folders root. The tree is built from
 * the LibraryModel, which wraps the current catalog. Whenever the current catalog's node manager
 * raises RootNodesInitialized, the tree is rebuilt on the dispatcher. Catalog switches move that
 * subscription from the old catalog's node manager to the new one. Selection goes two ways. The
 * selection command pushes the chosen node into the model, which raises SelectedNodeChanged back
 * into SelectedNodeViewModel, and the command also sends analytics naming the section. Composer
 * changes refresh commands across the folder subtree.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Commands;
using Prism.Events;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Library.ViewModels;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Library.Models;
using Luminar.DAM.Library.ViewModels.Root;
using Luminar.DAM.Library.ViewModels.Shortcuts;

namespace Sydalin.DAM.Library.ViewModels;

public abstract class LibraryViewModelBase: ObservableItem
{
    private readonly MainContainer _mainContainer;
    private readonly IDispatcher _dispatcher;
    private readonly IImageComposerStorage _imageComposerStorage;
    private readonly IDialogCreator _dialogCreator;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDAMSettings _settings;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IExtensionsManager _extensionsManager;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IWebPagesManager _webPagesManager;
    private readonly IOnlineUrls _onlineUrls;
    private readonly IPathsProvider _pathsProvider;
    /// <summary>
    /// Holds the top-level nodes bound by the tree view. FillRootItemsCollection clears and refills
    /// the same instance rather than replacing it.
    /// </summary>
    private ObservableCollection<NodeViewModel> _rootItemsCollection;
    private NodeViewModel _selectedNodeViewModel;
    private INavigationLogger _navigationLogger;
    /// <summary>
    /// Kept so that OnComposerChanged can walk the folder subtree; it is replaced on every rebuild.
    /// </summary>
    protected RootRefFolderViewModel _refRootFolderViewModel;
    protected RootCollectionNodeViewModel _rootCollectionNodeViewModel;
    /// <summary>
    /// Created once in Init and kept across catalog switches; it supplies the root folder and
    /// collection models as well as the smart-filter models.
    /// </summary>
    protected LibraryModel _model;
    private bool _isOnlySampleImagesInCatalog;
    private DelegateCommand _selectCurrentNodeCommand;
    private DelegateCommand _refreshSelectedNodeCommand;
    private DelegateCommand _loadedCommand;
    /// <summary>
    /// Becomes true when the view raises LoadedCommand; until then OnSelectedNodeChanged clears the
    /// previous node's IsSelected flag itself.
    /// </summary>
    private bool _isLibraryLoaded;
    private bool _isContextMenuOpened;
    public DelegateCommand SelectCurrentNodeCommand => _selectCurrentNodeCommand ??=
            (_selectCurrentNodeCommand = new DelegateCommand(SelectCurrentNodeCommandExecute));
    public DelegateCommand RefreshSelectedNodeCommand => _refreshSelectedNodeCommand ??=
        (_refreshSelectedNodeCommand = new DelegateCommand(RefreshSelectedNodeCommandExecute));

    public DelegateCommand LoadedCommand => _loadedCommand ??=
        (_loadedCommand = new DelegateCommand(OnLoaded));

    public ObservableCollection<NodeViewModel> RootItemsCollection
    {
        get => _rootItemsCollection;
        set => SetProperty(ref _rootItemsCollection, value);
    }

    public NodeViewModel SelectedNodeViewModel
    {
        get => _selectedNodeViewModel;
        set => SetProperty(ref _selectedNodeViewModel, value);
    }

    public bool IsContextMenuOpened
    {
        get => _isContextMenuOpened;
        set => SetProperty(ref _isContextMenuOpened, value);
    }

    /// <summary>
    /// Every condition must hold. For example, a referral licence that is not trial, lite or
    /// freemium, on a version other than the Chinese one, is shown the banner from launch 3 onward,
    /// provided the user has not closed it before.
    /// </summary>
    public bool IsReferralBannerVisible =>
        !_settings.IsReferralBannerClosed &&
        _licenseChecker.IsReferral &&
        !_licenseChecker.IsTrial &&
        !_licenseChecker.IsLiteVersion &&
        !_licenseChecker.IsFreemium &&
        !_applicationInfo.IsChineseVersion &&
        _settings.LaunchNumber >= 3;

    public bool IsOnlySampleImagesInCatalog
    {
        get => _isOnlySampleImagesInCatalog;
        set => SetProperty(ref _isOnlySampleImagesInCatalog, value);
    }
    
    /// <summary>
    /// Serializes GetAllImageModels calls.
    /// </summary>
    private object _locker = new();
    protected LibraryViewModelBase(MainContainer mainContainer, IDispatcher dispatcher, IEventAggregator eventAggregator,
        IImageComposerStorage imageComposerStorage, IDialogCreator dialogCreator, IDAMSettings settings, ILicenseChecker licenseChecker,
        IApplicationInfo applicationInfo, IWebPagesManager webPagesManager, IOnlineUrls onlineUrls, IPathsProvider pathsProvider, IExtensionsManager extensionsManager)
    {
        _mainContainer = mainContainer;
        _dispatcher = dispatcher;
        _imageComposerStorage = imageComposerStorage;
        _dialogCreator = dialogCreator;
        _eventAggregator = eventAggregator;
        _settings = settings;
        _licenseChecker = licenseChecker;
        _extensionsManager = extensionsManager;
        _applicationInfo = applicationInfo;
        _webPagesManager = webPagesManager;
        _onlineUrls = onlineUrls;
        _pathsProvider = pathsProvider;

        Init(eventAggregator);
    }

    /// <summary>
    /// The list is materialized inside the lock, so enumeration of the node tree also happens under
    /// it. The model returned for AllPhotos must be a CatalogNodeModel, or the cast throws.
    /// </summary>
    public List<IDAMImageModel> GetAllImageModels()
    {
        lock (_locker)
        {
            var rootFolderModel =  _mainContainer.Current.NodeManager.GetSmartFilterModel(DefaultSmartFiltersEnum.AllPhotos);
            return ((CatalogNodeModel)rootFolderModel)
                .GetAllVisibleNodeImages()
                .ToList();
        }
    }

    /// <summary>
    /// Raised by the node manager once its root nodes exist. The sample-image check runs on the
    /// calling thread, and the tree is rebuilt on the dispatcher only when a root folder is
    /// available.
    /// </summary>
    private void OnRootItemsInitialized()
    {
        CheckIsOnlySampleImagesInCatalog();


        _dispatcher.Invoke(() =>
        {
            if (_model.RootFolder != null)
            {
                FillRootItemsCollection();
            }
        });
    }

    /// <summary>
    /// Subscribes to the model, to catalog switches and to the current catalog's node manager
    /// before the first check. The tree itself is not built here but on the first
    /// RootNodesInitialized.
    /// </summary>
    private void Init(IEventAggregator eventAggregator)
    {
        RootItemsCollection = new ObservableCollection<NodeViewModel>();

        _model = new LibraryModel(_mainContainer, eventAggregator);
        _model.SelectedNodeChanged += OnSelectedNodeChanged;

        _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
        _mainContainer.CatalogChanged += OnCatalogChanged;
        SubscribeContainerEvents();

        _navigationLogger = LoggersFactory.CreateNavigationLogger();
        CheckIsOnlySampleImagesInCatalog();

        _imageComposerStorage.ComposerChanged += OnComposerChanged;
    }

    /// <summary>
    /// Builds the Shortcuts root and attaches the smart-filter children in the order listed. A
    /// filter whose model cannot be created is left out rather than added as a gap.
    /// </summary>
    protected RootFavoritesNodeViewModel CreateFavoritesRootNode()
    {
        var caption = TranslatorExtension.Translate("Shortcuts");
        // This node has no parent, so nothing adds it anywhere; its caption is overwritten just
        // below with the translated Shortcuts label.
        var result = CreateNodeViewModel<RootFavoritesNodeViewModel>(null, DefaultSmartFiltersEnum.Root);
        result.Caption = caption;
        result.IsExpanded = true;

        CreateNodeViewModel<AllPhotosNodeViewModel>(result, DefaultSmartFiltersEnum.AllPhotos);
        CreateNodeViewModel<OnThisDayViewModel>(result, DefaultSmartFiltersEnum.OnThisDay);
        CreateNodeViewModel<SearchNodeViewModel>(result, DefaultSmartFiltersEnum.Search);
        CreateNodeViewModel<TrashFolderViewModel>(result, DefaultSmartFiltersEnum.Trash);
        CreateNodeViewModel<TutorialFolderViewModel>(result, DefaultSmartFiltersEnum.Tutorial);
        CreateNodeViewModel<LuminarMobileViewModel>(result, DefaultSmartFiltersEnum.LuminarMobile);
        CreateNodeViewModel<PickedFolderViewModel>(result, DefaultSmartFiltersEnum.Picked);
        CreateNodeViewModel<RecentAddedFolderViewModel>(result, DefaultSmartFiltersEnum.RecentAdded);
        CreateNodeViewModel<RecentEditsFolderViewModel>(result, DefaultSmartFiltersEnum.RecentEdits);
        CreateNodeViewModel<OpenedImagesViewModel>(result, DefaultSmartFiltersEnum.SingleImagesEdits);
        CreateNodeViewModel<LostEditsViewModel>(result, DefaultSmartFiltersEnum.LostEdits);
        return result;
    }

    /// <summary>
    /// Returns null when the model provides no smart filter for the requested type.
    /// </summary>
    private T CreateNodeViewModel<T>(NodeViewModel parent, DefaultSmartFiltersEnum type) where T : NodeViewModel
    {
        var smartFilterModel = _model.CreateSmartFilterModel(type);
        if (smartFilterModel != null)
        {
            // T needs a public constructor taking the smart-filter model, the parent and the
            // dispatcher, in that order, because Activator resolves it by these arguments.
            var viewModel = Activator.CreateInstance(typeof(T),
                    smartFilterModel,
                    parent,
                    _dispatcher
                ) as
                T;

            // The caption is the model's name passed through the translator, so the label follows
            // the current language.
            viewModel.Caption = TranslatorExtension.Translate(((CatalogNodeModel)smartFilterModel).Name);
            if (parent != null)
            {
                parent.AddChild(viewModel);
            }

            return viewModel;
        }

        return null;
    }

    /// <summary>
    /// Raised by the model after SetSelectedNode. Repeat notifications for the node that is already
    /// selected are ignored.
    /// </summary>
    private void OnSelectedNodeChanged(NodeViewModel nodeViewModel)
    {
        if (SelectedNodeViewModel != nodeViewModel)
        {
            nodeViewModel.IsSelected = true;
            if (!_isLibraryLoaded && SelectedNodeViewModel != null)
            {
                SelectedNodeViewModel.IsSelected = false;
            }

            SelectedNodeViewModel = nodeViewModel;
        }
    }

    /// <summary>
    /// Composer changes can alter which node commands are enabled, so commands across the folder
    /// subtree are refreshed on the dispatcher. The Shortcuts and Albums roots are not visited.
    /// </summary>
    private void OnComposerChanged(IImageComposer composer)
    {
        _dispatcher.Invoke(() => { RefreshNodeCommands(_refRootFolderViewModel); });
    }

    /// <summary>
    /// Recurses depth-first. A null parent or a node without children ends that branch.
    /// </summary>
    private static void RefreshNodeCommands(NodeViewModel parent)
    {
        parent?.RefreshCommands();
        if (parent?.Children != null)
        {
            foreach (var child in parent.Children)
            {
                child.RefreshCommands();
                RefreshNodeCommands(child);
            }
        }
    }
    
    /// <summary>
    /// Rebuilds from scratch on each call. The old nodes are dropped, and the selection is cleared
    /// so that it does not point at a node that no longer exists.
    /// </summary>
    protected virtual void FillRootItemsCollection()
    {
        //Создаем остальную "фиксированную" часть дерева и кидаем в итоговую коллекцию

        RootItemsCollection.Clear();
        SelectedNodeViewModel = null;

        var rootFavoritesNode = CreateFavoritesRootNode();
        RootItemsCollection.Add(rootFavoritesNode);

        // The Albums and Folders roots are stored in fields as well, so derived classes and
        // OnComposerChanged can reach them.
        _rootCollectionNodeViewModel = CreateRootCollectionViewModel(_model.RootCollection);
        RootItemsCollection.Add(_rootCollectionNodeViewModel);

        _refRootFolderViewModel = CreateRootFolderViewModel(_model.RootFolder);
        RootItemsCollection.Add(_refRootFolderViewModel);

        // Refreshed after every rebuild from CheckIsOnlySampleImagesInCatalog.
        CheckIsOnlySampleImagesInCatalog();
    }

    protected void CheckIsOnlySampleImagesInCatalog()
    {
        // With no current catalog, the null-coalescing default makes the result false. The result
        // is true only when a catalog exists and IsAnyNonSampleImages reports false.
        IsOnlySampleImagesInCatalog = !(_mainContainer.Current?.NodeManager.IsAnyNonSampleImages() ?? true);
    }

    /// <summary>
    /// Selection is driven through the model, whose SelectedNodeChanged event then updates
    /// SelectedNodeViewModel through OnSelectedNodeChanged.
    /// </summary>
    private void SelectCurrentNode(NodeViewModel viewModel)
    {
        if (viewModel != null)
        {
            var model = viewModel.Model;
            _model.SetSelectedNode(model);

            SendAnalytics(model);
        }
    }

    private void RefreshSelectedNodeCommandExecute()
    {
        if (SelectedNodeViewModel != null)
        {
            SelectedNodeViewModel.IsSelected = true;
        }
    }

    /// <summary>
    /// Also closes the navigation timing entry for the Library panel.
    /// </summary>
    private void OnLoaded()
    {
        _isLibraryLoaded = true;
        _navigationLogger.End(NavigationToViewRightPanelEnum.Library);
    }

    /// <summary>
    /// Children are created eagerly and the root starts expanded, so the first level of folders is
    /// visible right after a rebuild.
    /// </summary>
    protected RootRefFolderViewModel CreateRootFolderViewModel(FolderNodeModel rootFolderModel)
    {
        var caption = TranslatorExtension.Translate("Folders");
        var rootFolderViewModel = new RootRefFolderViewModel(_dispatcher,
            _imageComposerStorage,
            rootFolderModel, caption);
        rootFolderViewModel.CreateChildren();
        rootFolderViewModel.IsExpanded = true;
        return rootFolderViewModel;
    }

    /// <summary>
    /// Starts expanded; the node receives the services it needs for album actions such as dialogs
    /// and licence checks.
    /// </summary>
    protected RootCollectionNodeViewModel CreateRootCollectionViewModel(CollectionNodeModel rootCollectionModel)
    {
        var caption = TranslatorExtension.Translate("Albums");
        return new RootCollectionNodeViewModel(rootCollectionModel, caption,
            _dialogCreator, _mainContainer, _webPagesManager, _dispatcher, _licenseChecker, _extensionsManager)
        {
            IsExpanded = true
        };
    }
    
    /// <summary>
    /// Built the same way as the Albums root, but with the services needed for web pages.
    /// </summary>
    protected RootWebPagesNodeViewModel CreateRootWebPagesViewModel(WebPageNodeModel rootCollectionModel)
    {
        var caption = TranslatorExtension.Translate("Spaces");
        return new RootWebPagesNodeViewModel(rootCollectionModel, caption,
            _dialogCreator, _mainContainer, _dispatcher, _webPagesManager, _onlineUrls, _pathsProvider, _licenseChecker, _extensionsManager)
        {
            IsExpanded = true
        };
    }

    private void SelectCurrentNodeCommandExecute()
    {
        var selectedNodeViewModel = SelectedNodeViewModel;
        if (selectedNodeViewModel != null)
        {
            SelectCurrentNode(selectedNodeViewModel);
        }
    }

    /// <summary>
    /// The smart-filter type is checked first; the node type is consulted only when that gives no
    /// name. For example, a Trash filter reports "Trash", a folder node reports "Folders", and
    /// anything unmatched reports "Smart Filter".
    /// </summary>
    private static void SendAnalytics(CatalogNodeModel nodeModel)
    {
        string source = null;
        if (nodeModel is SmartFilterNodeModel smartFilterModel)
        {
            source = smartFilterModel.SmartFilterType switch
            {
                DefaultSmartFiltersEnum.Trash => "Trash",
                DefaultSmartFiltersEnum.Picked => "Favorites",
                DefaultSmartFiltersEnum.RecentAdded => "Recently Added",
                DefaultSmartFiltersEnum.RecentEdits => "Recently Edited",
                DefaultSmartFiltersEnum.Tutorial => "Tutorial",
                DefaultSmartFiltersEnum.LuminarMobile => "Sydalin Mobile",
                _ => null,
            };
        }

        source ??= nodeModel.NodeType switch
        {
            NodeTypeEnum.FolderNode => "Folders",
            NodeTypeEnum.Collection => "Albums",
            NodeTypeEnum.Calendar => "Calendar",
            NodeTypeEnum.SingleEdit => "Single Image Edits",
            NodeTypeEnum.RecentAdded => "Recently Added",
            NodeTypeEnum.RecentEdited => "Recently Edited",
            NodeTypeEnum.LostEdits => "Lost Edits",
            NodeTypeEnum.OnThisDay => "On This Day",
            NodeTypeEnum.Search => "Recently Searched",
            _ => "Smart Filter",
        };

        Analytics.Send(AnalyticsEventsEnum.ShowCollectionWithCells, source);
    }

    /// <summary>
    /// Detaches from the outgoing catalog while Current still refers to it; once the switch
    /// finishes, the old node manager can no longer be reached.
    /// </summary>
    private void OnCatalogChangingStarted()
    {
        UnsubscribeContainerEvents();
    }

    /// <summary>
    /// Removing before adding keeps at most one handler on the new node manager, because removing a
    /// handler that was never added does nothing.
    /// </summary>
    private void OnCatalogChanged()
    {
        UnsubscribeContainerEvents();
        SubscribeContainerEvents();
    }

    /// <summary>
    /// Derived classes can override this to detach further node-manager events, and should call the
    /// base so that RootNodesInitialized is detached as well.
    /// </summary>
    protected virtual void UnsubscribeContainerEvents()
    {
        if (_mainContainer.Current != null)
        {
            _mainContainer.Current.NodeManager.RootNodesInitialized -= OnRootItemsInitialized;
        }
    }

    /// <summary>
    /// With no current catalog, nothing is subscribed until the next CatalogChanged.
    /// </summary>
    protected virtual void SubscribeContainerEvents()
    {
        if (_mainContainer.Current != null)
        {
            _mainContainer.Current.NodeManager.RootNodesInitialized += OnRootItemsInitialized;
        }
    }
}
