using System;
using System.Linq;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Library.ViewModels;
using Prism.Events;

namespace Luminar.DAM.Library.Models;

/// <summary>
/// The library panel's model over the open catalogue's tree: its roots (folders, albums, web
/// pages and shortcuts), and the node that the gallery shows, followed through the catalogue's
/// node navigator and told as the node view model made over it.
/// </summary>
public class LibraryModel
{
    private readonly MainContainer _mainContainer;
    private INodeNavigator _nodeNavigator;
    private WebPageNodeModel _rootWebPage;
    private INodeManager _rootWebPageNodeManager;

    public LibraryModel(MainContainer mainContainer, IEventAggregator eventAggregator)
    {
        _mainContainer = mainContainer;
        _mainContainer.CatalogChanged += SubscribeNavigator;
        SubscribeNavigator();
    }

    /// <summary>
    /// The node shown now is that of the view model given.
    /// </summary>
    public event Action<NodeViewModel> SelectedNodeChanged;

    private INodeManager NodeManager => _mainContainer.Current?.NodeManager;

    public FolderNodeModel RootFolder => NodeManager?.RootFolder;

    public CollectionNodeModel RootCollection => NodeManager?.RootCollection;

    /// <summary>
    /// The root of the account's web pages (its portfolio albums, one node each); none without a
    /// catalogue.
    /// </summary>
    public WebPageNodeModel RootWebPage
    {
        get
        {
            var container = _mainContainer.Current;
            if (container?.NodeManager == null)
            {
                return null;
            }
            if (_rootWebPage == null || !ReferenceEquals(_rootWebPageNodeManager, container.NodeManager))
            {
                _rootWebPageNodeManager = container.NodeManager;
                _rootWebPage = new WebPageNodeModel(null, null, container.PortfolioManager, container.NodeManager, container.ContainerEventManager);
                if (container.PortfolioManager != null)
                {
                    var root = _rootWebPage;
                    container.PortfolioManager.AlbumsChanged += _ => FillWebPages(root, container);
                    FillWebPages(root, container);
                }
            }
            return _rootWebPage;
        }
    }

    /// <summary>
    /// The shortcut of the kind given (Root: the shortcuts' root); null when the catalogue has
    /// none of that kind.
    /// </summary>
    public CatalogNodeModel CreateSmartFilterModel(DefaultSmartFiltersEnum type)
    {
        var nodeManager = NodeManager;
        if (nodeManager == null)
        {
            return null;
        }
        return type == DefaultSmartFiltersEnum.Root ? nodeManager.RootFavorites : nodeManager.GetSmartFilterModel(type);
    }

    /// <summary>
    /// The gallery shows the node given.
    /// </summary>
    public void SetSelectedNode(CatalogNodeModel model)
    {
        if (model != null && !ReferenceEquals(model.NodeManager?.CurrentNode, model))
        {
            (model.NodeManager ?? NodeManager)?.NodeNavigator.SetCurrentNode(model);
        }
    }

    private void SubscribeNavigator()
    {
        if (_nodeNavigator != null)
        {
            _nodeNavigator.CurrentNodeChanged -= OnCurrentNodeChanged;
        }
        _nodeNavigator = NodeManager?.NodeNavigator;
        if (_nodeNavigator != null)
        {
            _nodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;
        }
    }

    private void OnCurrentNodeChanged(CatalogNodeModel node)
    {
        var viewModel = NodeViewModel.FindByModel(node);
        if (viewModel != null)
        {
            SelectedNodeChanged?.Invoke(viewModel);
        }
    }

    private static void FillWebPages(WebPageNodeModel root, LuminarContainer container)
    {
        var albums = container.PortfolioManager.Albums?.ToList() ?? new();
        foreach (var page in root.Children.OfType<WebPageNodeModel>().Where(x => albums.All(a => a.AlbumId != x.AlbumId)).ToList())
        {
            root.RemoveChild(page);
        }
        foreach (var album in albums.Where(a => root.Children.OfType<WebPageNodeModel>().All(x => x.AlbumId != a.AlbumId)))
        {
            root.AddChild(new WebPageNodeModel(album, root, container.PortfolioManager, container.NodeManager, container.ContainerEventManager));
        }
    }
}
