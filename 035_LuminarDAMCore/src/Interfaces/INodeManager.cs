using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Managers.Nodes;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Holds the catalogue tree (folders, albums and smart filters) and the node that the gallery
    /// shows.
    /// </summary>
    public interface INodeManager
    {
        /// <summary>
        /// The roots of the tree are built.
        /// </summary>
        event Action RootNodesInitialized;

        /// <summary>
        /// Every node has its images.
        /// </summary>
        event Action AllNodesInitialized;

        /// <summary>
        /// Images left the catalogue.
        /// </summary>
        event Action<IReadOnlyCollection<IDAMImageModel>> ImagesRemoved;

        INodeNavigator NodeNavigator { get; }

        CatalogNodeModel CurrentNode { get; }

        RootFolderNodeModel RootFolder { get; }

        CollectionNodeModel RootCollection { get; }

        RootFavoritesNodeModel RootFavorites { get; }

        FavoriteShortcutsManager FavoriteShortcutsManager { get; }

        ImportForQuickEditsManager ImportForQuickEditsManager { get; }

        Task InitNodesAsync(bool isCloud);

        Task InitWebPagesNodeAsync();

        void NavigateToStartNode();

        void StopLoadFolders();

        SmartFilterNodeModel GetSmartFilterModel(DefaultSmartFiltersEnum type);

        void RemoveSmartFilterFromCache(long id);

        /// <summary>
        /// Tells the smart filter which of the images its query selects now.
        /// </summary>
        void UpdateIsImagesInQuery(IReadOnlyCollection<IDAMImageModel> images, SmartFilterModel smartFilter);

        /// <summary>
        /// Whether the catalogue has folders.
        /// </summary>
        bool HasNodes();

        /// <summary>
        /// Whether the catalogue has albums.
        /// </summary>
        bool HasCollections();

        /// <summary>
        /// Whether the catalogue holds images besides the tutorial's.
        /// </summary>
        bool IsAnyNonSampleImages();

        /// <summary>
        /// The folders to the depth given, each with its depth, in the tree's order.
        /// </summary>
        IEnumerable<(FolderNodeModel Node, int Level)> GetNodeWithChildrenForRoot(int depth);

        /// <summary>
        /// Tells the nodes that the images removed from the gallery left the catalogue.
        /// </summary>
        void ImagesRemovedFromCatalog();
    }
}
