/*
 * Represents a catalog node whose images are chosen by a stored smart filter rather than bound by
 * hand. Construction stores the database filter and optional select query, then Init subscribes to
 * global image-changed and new-image events. Those events send images back to the node manager for
 * re-evaluation against this filter when a select query exists. The manager's results return
 * through UpdateQueryImages, which adds or removes images and raises one batch of events.
 * Visibility is stored on a favorite alias found on this filter or the nearest smart-filter
 * parent. Dispose drops both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM.Extensions;
using DBCoreWinWrapper;
using Luminar.Core.Preview.Interface;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Events;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers.Nodes;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Filtering;
using Luminar.DAM.Core.Selectors;
using Luminar.DAM.Infrastructure.Interfaces;
using Unity;

namespace Luminar.DAM.Core.Models.Nodes
{
    public class SmartFilterModel : CatalogNodeModel, IDisposable
    {
        /// <summary>
        /// Volatile so a Dispose from the finalizer thread sees the flag set by an earlier explicit
        /// Dispose.
        /// </summary>
        private volatile bool _disposed;

        private IEventSubscription _imagesChangedSubscribtion;
        private IEventSubscription _newImagesAddedSubscribtion;

        private DBImageSelectWrapper _selectQuery;
        public DefaultSmartFiltersEnum SmartFilterType { get; }
        internal DBSmartFilterWrapper DBSmartFilter { get; }
        internal DBImageSelectWrapper SelectQuery { get; }

        protected override bool ShowChildImages => false;

        /// <summary>
        /// -1 stands for a node built without a database filter.
        /// </summary>
        public override long Id => DBSmartFilter?.Id ?? -1;

        public override NodeTypeEnum NodeType => NodeTypeEnum.SmartFilter;

        /// <summary>
        /// Name is the translated text; DBName below keeps the untranslated stored value.
        /// </summary>
        public override string Name => DBSmartFilter?.Name.Translate() ?? string.Empty;
        public string Identifier => DBSmartFilter?.Identifier ?? string.Empty;
        public bool IsTrash => SmartFilterType == DefaultSmartFiltersEnum.Trash;
        public virtual float Order => DBSmartFilter?.FavoriteAlias?.Order ?? 0f;
        public bool IsFavorite => DBSmartFilter?.FavoriteAlias?.IsFavorite ?? false;
        /// <summary>
        /// Nodes that cannot be hidden always show; the others show only while their alias is
        /// marked favorite.
        /// </summary>
        public override bool IsVisible => !CanBeHidden || IsFavorite;
        public string DBName => DBSmartFilter?.Name ?? string.Empty;

        /// <summary>
        /// Custom filter: its type stays Unknown and SelectQuery stays null, so the event handlers
        /// never trigger query re-evaluation for it.
        /// </summary>
        public SmartFilterModel(DBSmartFilterWrapper dbSmartFilter, CatalogNodeModel parent, INodeManager nodeManager) : this(parent, nodeManager)
        {
            SmartFilterType = DefaultSmartFiltersEnum.Unknown;
            DBSmartFilter = dbSmartFilter;
            Init();
        }

        /// <summary>
        /// Default filter: SelectQuery is set here, which enables re-evaluation when images change
        /// or arrive.
        /// </summary>
        public SmartFilterModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager, DBSmartFilterWrapper dbSmartFilter, DBImageSelectWrapper selectQuery) : this(parent, nodeManager)
        {
            SmartFilterType = type;
            DBSmartFilter = dbSmartFilter;
            SelectQuery = selectQuery;
            Init();
        }

        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            // Trashed images never enter a smart filter, whatever the query says.
            return base.CanAddImage(imageModel) && !imageModel.IsTrashed;
        }

        protected SmartFilterModel(CatalogNodeModel parent, INodeManager nodeManager) : base(parent, nodeManager)
        {
        }

        public override bool GetIsDropAllowed()
        {
            return true;
        }

        public static string GetSmartFilterExtendedId(DefaultSmartFiltersEnum type)
        {
            // The extended id is the numeric node type, an underscore, then the default filter id
            // from the node manager.
            return $"{(int)NodeTypeEnum.SmartFilter}_{SmartFilterNodeManager.GetDefaultSmartFilterId(type)}";
        }

        /// <summary>
        /// Removing a smart filter only drops it and its children from the manager's cache.
        /// </summary>
        public override void Remove()
        {
            RemoveFromCache();
        }

        public override void RemoveFromCache()
        {
            // Children go first, then this filter's own entry by Id.
            foreach (var childNode in Children)
            {
                childNode.RemoveFromCache();
            }

            NodeManager.RemoveSmartFilterFromCache(Id);
        }

        public void AddImagesToFilter(List<IDAMImageModel> models)
        {
            if (models == null)
            {
                return;
            }

            var addedModels = new List<IDAMImageModel>();

            // Each image must pass CheckImageCondition before it is added without raising its own
            // event.
            foreach (var model in models)
            {
                if (CheckImageCondition(model) && TryAddImage(model, false))
                {
                    addedModels.Add(model);
                }
            }

            // One combined event follows the loop, even when nothing was added.
            RaiseImageAdded(addedModels, true, true);
        }

        protected void Init()
        {
            if (DBSmartFilter != null)
            {
                var container = ApplicationEnvironment.IOContainer.Instance.Resolve<IEventMediatorContainer>();
                var mediator = container.GetEvents<ImageModelEventsGroup>();
                _imagesChangedSubscribtion = mediator.ImagesChanged.Subscribe(OnImagesChanged);
                _newImagesAddedSubscribtion = mediator.NewImagesAdded.Subscribe(OnNewImagesAdded);
            }
        }

        /// <summary>
        /// Runs on the thread pool without being awaited; the added and removed lists are
        /// discarded.
        /// </summary>
        public virtual void UpdateQueryImagesAsync(IEnumerable<QueryImageDataModel> queryImageDataModels)
        {
            Task.Run(() => UpdateQueryImages(queryImageDataModels, out _, out _)).
                ConfigureAwait(false);
        }

        protected virtual void UpdateQueryImages(IEnumerable<QueryImageDataModel> queryImageDataModels, out List<IDAMImageModel> addedImages, out List<IDAMImageModel> removedImages)
        {
            addedImages = new List<IDAMImageModel>();
            removedImages = new List<IDAMImageModel>();
            foreach (var image in queryImageDataModels)
            {
                var model = image.Image;
                // IsInQuery decides the direction: true adds the image, false removes it, and each
                // list keeps only images whose membership actually changed. For example, three
                // entries with two now in the query and one not give two added and one removed.
                if (image.IsInQuery)
                {
                    if (TryAddImage(model, false))
                    {
                        addedImages.Add(model);
                    }
                }
                else
                {
                    if (TryRemoveImage(model, true, false))
                    {
                        removedImages.Add(model);
                    }
                }
            }

            // Events and the count refresh are skipped when nothing changed; otherwise both events
            // fire, even if one list is empty.
            if (addedImages.HasItems() || removedImages.HasItems())
            {
                RaiseImageAdded(addedImages, true, false);
                RaiseImagesRemoved(removedImages, false);
                UpdateImagesCount();
            }
        }

        protected override IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images)
        {
            return base.TryAddImagesRange(images);
        }

        /// <summary>
        /// Membership comes only from the filter, so manual binding, child creation, shortcuts and
        /// renaming throw NotSupportedException.
        /// </summary>
        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            throw new NotSupportedException();
        }

        public override void UnbindImagesFromNode(List<IDAMImageModel> images)
        {
            throw new NotSupportedException();
        }

        public override void CreateChildNode()
        {
            throw new NotSupportedException();
        }

        public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
            throw new NotSupportedException();
        }

        protected override Task<bool> CreateRenameTask(string newName)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Extension point for subclasses; the default accepts every image.
        /// </summary>
        protected virtual bool CheckImageCondition(IDAMImageModel imageModel)
        {
            return true;
        }

        protected override void OnImagesRemoved(ImagesRemovedArgs imagesRemovedArgs)
        {
            var removedImages = imagesRemovedArgs.ImageModels;
            if (removedImages.HasItems())
            {
                // Images removed elsewhere are dropped from this node as well.
                RemoveImages(removedImages, false, true);
            }
        }

        private void OnImagesChanged(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            // A null SelectQuery means no re-evaluation, so the event is ignored.
            if (SelectQuery != null)
            {
                NodeManager.UpdateIsImagesInQuery(imageModels, this);
            }
        }

        private void OnNewImagesAdded(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            if (SelectQuery != null)
            {
                NodeManager.UpdateIsImagesInQuery(imageModels, this);
            }
        }

        public virtual DBFavoriteAliasWrapper GetFavoriteAlias()
        {
            // Walks up through smart-filter parents until one has an alias; a parent of another
            // node type ends the search with null.
            return DBSmartFilter?.FavoriteAlias ?? (Parent as SmartFilterModel)?.GetFavoriteAlias();
        }

        public override void ChangeVisibility(bool isVisible)
        {
            // Filters that cannot be hidden ignore the request entirely.
            if (CanBeHidden)
            {
                NodeManager.FavoriteShortcutsManager.SetIsVisible(GetFavoriteAlias(), isVisible);
                RaiseVisibilityChanged(isVisible);

                if (!isVisible)
                {
                    // Hiding may leave the user on an invisible node, so the current selection is
                    // checked only in that case.
                    CheckIfSelectedNodeIsHidden();
                }
            }
        }
        protected void CheckIfSelectedNodeIsHidden()
        {
            // Walks from the current node toward the root, stopping before a node whose parent is
            // the root, so that node itself is not tested.
            for (var currentNode = NodeManager.CurrentNode; currentNode != null && !currentNode.IsParentRoot; currentNode = currentNode.Parent)
            {
                if (!currentNode.IsVisible)
                {
                    // Any hidden node on the path sends navigation to the all-photos collection.
                    NavigateAllPhotosCollection();
                    break;
                }
            }
        }

        #region IDisposable

        public void Dispose()
        {
            // Repeated calls, including the finalizer after an explicit Dispose, do nothing.
            if (_disposed)
            {
                return;
            }

            _newImagesAddedSubscribtion?.Dispose();

            _imagesChangedSubscribtion?.Dispose();

            _disposed = true;
            // The subscriptions are already released, so the finalizer is not needed after this.
            GC.SuppressFinalize(this);
        }

        ~SmartFilterModel()
        {
            // Releases the subscriptions if Dispose was never called.
            Dispose();
        }

        #endregion
    }
}
