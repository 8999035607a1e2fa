/*
 * Base model of a catalogue tree node. It keeps its own images in a list mirrored by a set under
 * one lock, and its children in a list locked on itself. Reads return snapshot copies. The images
 * a gallery shows are gathered recursively from the children, cut to the visible ones, and passed
 * through the attribute filters, then the node's images filter and sort, then the RAW and JPG
 * option. Changes to images, filters or sort raise gallery events through the container event
 * manager when there is one, and update image counts up to the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Filtering;
using Luminar.DAM.Core.Models.Filtering.ImagesFilters;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// Base of every node of the catalogue tree: folders, albums, smart filters and the rest. A
    /// node holds its own images and its child nodes; the gallery shows its images, and those of
    /// its children where the node shows them, through the node's filter and sort settings.
    /// </summary>
    public abstract class CatalogNodeModel : ICatalogNodeModel
    {
        private readonly object _imagesLock = new object();
        /// <summary>
        /// The list keeps the order of adding and the set gives quick membership; both change
        /// together under _imagesLock.
        /// </summary>
        private readonly List<IDAMImageModel> _images = new List<IDAMImageModel>();
        private readonly HashSet<IDAMImageModel> _imagesSet = new HashSet<IDAMImageModel>();
        /// <summary>
        /// Locked on itself, not on _imagesLock.
        /// </summary>
        private readonly List<CatalogNodeModel> _children = new List<CatalogNodeModel>();
        /// <summary>
        /// Only the keys are used for filtering, and every one of them must pass. For example,
        /// checking Stars1 and Stars2 together lets no image through.
        /// </summary>
        private readonly HashSet<KeyValuePair<FilterTypeEnum, string>> _attributesFilters = new HashSet<KeyValuePair<FilterTypeEnum, string>>();
        private readonly Func<CatalogNodeModel, CatalogNodeImagesFilter> _imagesFilterFactory;
        /// <summary>
        /// Created on first use of ImagesFilter.
        /// </summary>
        private CatalogNodeImagesFilter _imagesFilter;
        private RawJpgPairDisplayOptions _rawJpgPairDisplayOption;

        /// <summary>
        /// Whether the full metadata of every image of the node has been read.
        /// </summary>
        protected bool _isFullMetadataRead;

        protected string _name;

        /// <summary>
        /// Without a container event manager no gallery events are raised, but counts still update.
        /// </summary>
        protected CatalogNodeModel(CatalogNodeModel parent, INodeManager nodeManager)
            : this(parent, nodeManager, null)
        {
        }

        protected CatalogNodeModel(CatalogNodeModel parent, INodeManager nodeManager, ContainerEventManager containerEventManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null)
        {
            // Parent is null for the root; AddChild also sets it later.
            Parent = parent;
            NodeManager = nodeManager;
            ContainerEventManager = containerEventManager;
            // A null factory falls back to AccessibleImagesFilter.
            _imagesFilterFactory = imagesFilter;
        }

        #region Events

        public event Action ImagesCountUpdated;

        public event Action<NodeRemovedArgs> NodeRemoved;

        public event Action<bool> VisibilityChanged;

        public event Action TitleChanged;

        public event Action NodeRenamed;

        public event Action NodeRenameOperationStarted;

        public event Action<CatalogNodeModel> ChildAdded;

        public event Action<FolderNodeModel> FolderAdded;

        public event Action<CatalogNodeModel> ChildRemoved;

        #endregion

        #region Properties

        public CatalogNodeModel Parent { get; protected set; }

        public INodeManager NodeManager { get; }

        public ContainerEventManager ContainerEventManager { get; protected set; }

        public IReadOnlyList<CatalogNodeModel> Children
        {
            get
            {
                lock (_children)
                {
                    // Returns a copy, so callers can iterate while children are added or removed.
                    return _children.ToList();
                }
            }
        }

        /// <summary>
        /// The node's own images, without those of its children.
        /// </summary>
        public IReadOnlyCollection<IDAMImageModel> Images
        {
            get
            {
                lock (_imagesLock)
                {
                    // Returns a copy taken under the lock, for the same reason.
                    return _images.ToList();
                }
            }
        }

        public virtual long Id => 0;

        /// <summary>
        /// Example: a node type whose value is 3 and an Id of 42 give "3_42". Sort settings are
        /// saved under this id.
        /// </summary>
        public string ExtendedId => $"{(int)NodeType}_{Id}";

        public virtual string Name => _name;

        public virtual string Title => Name;

        public virtual NodeTypeEnum NodeType => NodeTypeEnum.FolderNode;

        public float Order { get; set; }

        public bool IsRemoved { get; set; }

        public virtual bool IsVisible => true;

        public virtual bool CanBeHidden => false;

        public virtual bool CanDragImages => true;

        public bool IsRootNode => Parent == null;

        /// <summary>
        /// True for the root itself as well.
        /// </summary>
        public bool IsParentRoot => Parent?.IsRootNode ?? true;

        /// <summary>
        /// Compared by reference with the node manager's current node; with no node manager it is
        /// false.
        /// </summary>
        public bool IsSelected => ReferenceEquals(NodeManager?.CurrentNode, this);

        public bool IsFullMetadataRead => _isFullMetadataRead;

        /// <summary>
        /// A factory that returns null also falls back to AccessibleImagesFilter. The chosen filter
        /// is kept for the node's whole life.
        /// </summary>
        public virtual CatalogNodeImagesFilter ImagesFilter => _imagesFilter ??= _imagesFilterFactory?.Invoke(this) ?? new AccessibleImagesFilter(SettingsProvider.DAMSettings, ExtendedId);

        /// <summary>
        /// Whether the node shows the images of its children beside its own.
        /// </summary>
        protected virtual bool ShowChildImages => true;

        #endregion

        #region Images

        public void AddChildImageModels(IDAMImageModel image)
        {
            // The list of added images is dropped here.
            AddChildImageModels(image.ToSingleItemList());
        }

        public IReadOnlyCollection<IDAMImageModel> AddChildImageModels(IEnumerable<IDAMImageModel> images)
        {
            return AddChildImageModels(images, true);
        }

        /// <summary>
        /// Adds the images the node can hold; the gallery is told when updateGalleryType is set.
        /// </summary>
        public IReadOnlyCollection<IDAMImageModel> AddChildImageModels(IEnumerable<IDAMImageModel> images, bool updateGalleryType)
        {
            // Only the images that TryAddImage accepted come back, and nothing is raised when none
            // were added.
            IReadOnlyCollection<IDAMImageModel> added = TryAddImagesRange(images.OrEmptyIfNull());
            if (added.Count > 0)
            {
                // Adding can only clear the full-metadata flag, never set it.
                UpdateIsFullMetadataRead(added);
                RaiseImageAdded(added, true, true, updateGalleryType);
            }
            return added;
        }

        public bool ContainsImage(IDAMImageModel imageModel)
        {
            lock (_imagesLock)
            {
                return imageModel != null && _imagesSet.Contains(imageModel);
            }
        }

        public virtual int GetImagesCount()
        {
            // Counts the visible images of the node and of the children it shows, each once,
            // before the attribute filters and the RAW and JPG option.
            return GetAllVisibleNodeImages().Count();
        }

        public virtual bool HasImages()
        {
            // Unlike HasVisibleImages, this counts removed and trashed images too.
            return GetAllImages().Any();
        }

        public bool HasVisibleImages()
        {
            return GetAllVisibleNodeImages().Any();
        }

        /// <summary>
        /// The node's images and, where it shows them, its children's, each once.
        /// </summary>
        public IEnumerable<IDAMImageModel> GetAllImages()
        {
            IEnumerable<IDAMImageModel> images = Images;
            if (ShowChildImages)
            {
                // The call is recursive: each child adds its own children's images when it shows
                // them.
                images = images.Concat(Children.SelectMany(x => x.GetAllImages()));
            }
            // Example: a node holding A and B whose child holds B and C yields A, B, C.
            return images.Distinct();
        }

        /// <summary>
        /// The images the gallery may show: not removed, and in the trash only in the trash.
        /// </summary>
        public IEnumerable<IDAMImageModel> GetAllVisibleNodeImages()
        {
            return GetAllImages().Where(IsImageVisible);
        }

        /// <summary>
        /// The visible images that pass the node's attribute filters and its RAW and JPG option,
        /// in the node's sort order.
        /// </summary>
        public List<IDAMImageModel> GetFilteredNodeImages()
        {
            // The steps run in this order: visibility, then the attribute filters, then the images
            // filter (its OnFilter and its sort), then the RAW and JPG option.
            IEnumerable<IDAMImageModel> images = ImagesFilter.Filter(GetAllVisibleNodeImages().Where(PassesAttributesFilters));
            if (_rawJpgPairDisplayOption != RawJpgPairDisplayOptions.Both)
            {
                bool isRawShown = _rawJpgPairDisplayOption == RawJpgPairDisplayOptions.RawOnly;
                // Unpaired images always pass. RawOnly keeps the RAW image of a pair, and any
                // option other than Both keeps the other image of the pair.
                images = images.Where(x => x.RawJpgType == RawJpgType.NotBound || (x.RawJpgType == RawJpgType.Raw) == isRawShown);
            }
            return images.ToList();
        }

        public IDAMImageModel GetLastEditImage()
        {
            // Images never edited have a timestamp of 0 and are skipped. The result is null when
            // no image was edited.
            return GetAllVisibleNodeImages().OrderByDescending(x => x.LastEditTimestamp).FirstOrDefault(x => x.LastEditTimestamp > 0);
        }

        public void ImportImages(IReadOnlyCollection<IDAMImageModel> addedImages)
        {
            // Imported images are added like any others, and the gallery is told.
            AddChildImageModels(addedImages);
        }

        /// <summary>
        /// The node's images become those read from the catalogue.
        /// </summary>
        public virtual Task SetImagesFromDBAsync(IEnumerable<IDAMImageModel> images)
        {
            // The old images are cleared first. No gallery event is raised, only the count update.
            ClearImages();
            TryAddImagesRange(images.OrEmptyIfNull());
            // Recomputed from scratch, since the whole image set changed.
            RefreshIsFullMetadataRead();
            UpdateImagesCount();
            return Task.CompletedTask;
        }

        public void RemoveImagesFromNode(IReadOnlyCollection<IDAMImageModel> imageModels, bool raiseImagesRemoved = true)
        {
            // Only this node loses the images; its children keep theirs.
            RemoveImages(imageModels, false, raiseImagesRemoved);
        }

        /// <summary>
        /// Takes the images out of the node, and out of its children when removeFromChildren is
        /// set.
        /// </summary>
        protected void RemoveImages(IReadOnlyCollection<IDAMImageModel> images, bool removeFromChildren, bool raiseEvents)
        {
            // ToList makes each removal run once, and removed holds only the images this node
            // actually held.
            List<IDAMImageModel> removed = images.OrEmptyIfNull().Where(x => TryRemoveImage(x, false, false)).ToList();
            if (removeFromChildren)
            {
                foreach (CatalogNodeModel child in Children)
                {
                    // Children get the whole input list and pass it on down, each raising its own
                    // events.
                    child.RemoveImages(images, true, raiseEvents);
                }
            }
            if (removed.Count > 0)
            {
                // The flag refresh and the events follow only this node's own removals.
                RefreshIsFullMetadataRead();
                if (raiseEvents)
                {
                    RaiseImagesRemoved(removed);
                }
            }
        }

        /// <summary>
        /// Adds the image when the node can hold it and holds it not yet.
        /// </summary>
        protected bool TryAddImage(IDAMImageModel image, bool raiseEvents)
        {
            // CanAddImage runs outside the lock, while duplicates are checked inside it. AddImage
            // then re-enters the same lock, which a C# lock allows.
            if (image == null || !CanAddImage(image))
            {
                return false;
            }
            lock (_imagesLock)
            {
                if (_imagesSet.Contains(image))
                {
                    return false;
                }
                AddImage(image);
            }
            if (raiseEvents)
            {
                RaiseImageAdded(image.ToSingleItemList(), true, true);
            }
            return true;
        }

        protected bool TryRemoveImage(IDAMImageModel image, bool refreshMetadataRead, bool raiseEvents)
        {
            bool removed;
            lock (_imagesLock)
            {
                removed = RemoveImage(image);
            }
            // Callers that remove many images pass false here and refresh once at the end.
            if (removed && refreshMetadataRead)
            {
                RefreshIsFullMetadataRead();
            }
            if (removed && raiseEvents)
            {
                RaiseImagesRemoved(image.ToSingleItemList());
            }
            return removed;
        }

        protected virtual IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images)
        {
            // ToList makes each add happen once, and the result keeps the input order.
            return images.Where(x => TryAddImage(x, false)).ToList();
        }

        protected virtual bool CanAddImage(IDAMImageModel imageModel)
        {
            // Images marked to delete are not accepted.
            return imageModel != null && !imageModel.IsRemoved;
        }

        protected virtual void AddImage(IDAMImageModel imageModel)
        {
            lock (_imagesLock)
            {
                // The list gets the image only when the set did not already have it, so list and
                // set stay in step.
                if (_imagesSet.Add(imageModel))
                {
                    _images.Add(imageModel);
                }
            }
        }

        protected virtual bool RemoveImage(IDAMImageModel imageModel)
        {
            lock (_imagesLock)
            {
                // Returns false for null or for an image the node does not hold.
                return imageModel != null && _imagesSet.Remove(imageModel) && _images.Remove(imageModel);
            }
        }

        protected virtual void ClearImages()
        {
            lock (_imagesLock)
            {
                // List and set are cleared together under the lock.
                _images.Clear();
                _imagesSet.Clear();
            }
        }

        /// <summary>
        /// Images taken out of the catalogue leave the node and its children.
        /// </summary>
        protected virtual void OnImagesRemoved(ImagesRemovedArgs imagesRemovedArgs)
        {
            // Removal reaches the whole subtree and raises events in each node.
            RemoveImages(imagesRemovedArgs.ImageModels, true, true);
        }

        /// <summary>
        /// Called by the node manager when images leave the catalogue.
        /// </summary>
        public void NotifyImagesRemoved(ImagesRemovedArgs imagesRemovedArgs)
        {
            // The public entry point; subclasses change the reaction by overriding
            // OnImagesRemoved.
            OnImagesRemoved(imagesRemovedArgs);
        }

        protected virtual void UpdateIsFullMetadataRead(IEnumerable<IDAMImageModel> images)
        {
            if (images.Any(x => !x.ImageAttributesModel.IsFullFilled))
            {
                _isFullMetadataRead = false;
            }
        }

        protected virtual void RefreshIsFullMetadataRead()
        {
            // Only the node's own images count, and an empty node gives true.
            _isFullMetadataRead = Images.All(x => x.ImageAttributesModel.IsFullFilled);
        }

        public void UpdateImagesCount()
        {
            ImagesCountUpdated?.Invoke();
            // Each ancestor up to the root raises its own count event.
            Parent?.UpdateImagesCount();
        }

        /// <summary>
        /// Whether a removed path left images of the node without their folder: those are the
        /// node's waste and leave it.
        /// </summary>
        public void CheckWastePhotos(long removedPathId)
        {
            // Only the node's own images are checked; its children are not.
            List<IDAMImageModel> waste = Images.Where(x => x.PathId == removedPathId).ToList();
            if (waste.Count > 0)
            {
                RemoveImages(waste, false, true);
            }
        }

        private bool IsImageVisible(IDAMImageModel image)
        {
            // Example: a trashed image shows in the trash node only, and a removed image shows
            // nowhere.
            return !image.IsRemoved && (image.IsTrashed == IsTrashNode);
        }

        /// <summary>
        /// Whether the node shows the images in the trash, and only those.
        /// </summary>
        protected virtual bool IsTrashNode => false;

        private bool PassesAttributesFilters(IDAMImageModel image)
        {
            List<FilterTypeEnum> filters;
            lock (_attributesFilters)
            {
                // A snapshot is taken under the lock, so the filtering runs without holding it.
                filters = _attributesFilters.Select(x => x.Key).ToList();
            }
            // With no filters checked, every image passes.
            return filters.Count == 0 || filters.All(x => PassesAttributeFilter(x, image));
        }

        private static bool PassesAttributeFilter(FilterTypeEnum filter, IDAMImageModel image)
        {
            // Both names of each filter map to the same test, and a filter type not listed lets
            // every image pass. Edited means the current state is not the original one.
            return filter switch
            {
                FilterTypeEnum.Flagged or FilterTypeEnum.FlaggedFilter => image.ImageFlag == ImageFlagType.Flagged,
                FilterTypeEnum.Rejected or FilterTypeEnum.RejectedFilter => image.ImageFlag == ImageFlagType.Rejected,
                FilterTypeEnum.Unmarked or FilterTypeEnum.UnflaggedFilter => image.ImageFlag == ImageFlagType.Unmarked,
                FilterTypeEnum.Unrated or FilterTypeEnum.ZeroStarsFilter => image.Rating == 0,
                FilterTypeEnum.Stars1 or FilterTypeEnum.OneStarFilter => image.Rating == 1,
                FilterTypeEnum.Stars2 or FilterTypeEnum.TwoStarsFilter => image.Rating == 2,
                FilterTypeEnum.Stars3 or FilterTypeEnum.ThreeStarsFilter => image.Rating == 3,
                FilterTypeEnum.Stars4 or FilterTypeEnum.FourStarsFilter => image.Rating == 4,
                FilterTypeEnum.Stars5 or FilterTypeEnum.FiveStarsFilter => image.Rating == 5,
                FilterTypeEnum.Edited or FilterTypeEnum.HasEditorChanges => !image.IsOriginalState,
                FilterTypeEnum.Unedited or FilterTypeEnum.HasNoEditorChanges => image.IsOriginalState,
                FilterTypeEnum.ColorRedFilter => image.ColorType == ImageColorType.Red,
                FilterTypeEnum.ColorYellowFilter => image.ColorType == ImageColorType.Yellow,
                FilterTypeEnum.ColorGreenFilter => image.ColorType == ImageColorType.Green,
                FilterTypeEnum.ColorBlueFilter => image.ColorType == ImageColorType.Blue,
                FilterTypeEnum.ColorPurpleFilter => image.ColorType == ImageColorType.Purple,
                FilterTypeEnum.ColorNoneFilter => image.ColorType == ImageColorType.Uncolored,
                _ => true
            };
        }

        #endregion

        #region Settings

        public void SetFilterSettings(KeyValuePair<FilterTypeEnum, string> attributesFilter, bool isChecked)
        {
            // The set and the filter settings change together under the set's lock.
            lock (_attributesFilters)
            {
                if (isChecked)
                {
                    _attributesFilters.Add(attributesFilter);
                    // The saved filter settings hold one value per key, so a later value for the
                    // same key replaces the former one. Unchecking removes the key.
                    ImagesFilter.GetFilterSettings().AttributesFilter[attributesFilter.Key] = attributesFilter.Value;
                }
                else
                {
                    _attributesFilters.Remove(attributesFilter);
                    ImagesFilter.GetFilterSettings().AttributesFilter.Remove(attributesFilter.Key);
                }
            }
            // The refresh is not awaited; its errors are logged.
            RefreshCurrentNodeAsync().DontAwaitLogError();
        }

        public void SetRawJpgFilterSettings(RawJpgPairDisplayOptions rawJpgPairDisplayOption)
        {
            // Kept here for GetFilteredNodeImages and also in the filter settings.
            _rawJpgPairDisplayOption = rawJpgPairDisplayOption;
            ImagesFilter.GetFilterSettings().RawJpgFilter = rawJpgPairDisplayOption;
            RefreshCurrentNodeAsync().DontAwaitLogError();
        }

        public void SetSortSettings(SortSettingsDataModel sortSettings)
        {
            // The images filter saves the order under the node's ExtendedId before the gallery is
            // refreshed.
            ImagesFilter.SetSortSettings(sortSettings);
            RefreshCurrentNodeAsync().DontAwaitLogError();
        }

        #endregion

        #region Tree

        public void AddChild(CatalogNodeModel child)
        {
            lock (_children)
            {
                // Adding a child twice does nothing and raises no event.
                if (_children.Contains(child))
                {
                    return;
                }
                _children.Add(child);
            }
            // Parent is set outside the lock, after the child joins the list.
            child.Parent = this;
            ChildAdded?.Invoke(child);
            if (child is FolderNodeModel folder)
            {
                // Folders raise FolderAdded in addition to ChildAdded.
                FolderAdded?.Invoke(folder);
            }
        }

        public void RemoveChild(CatalogNodeModel child)
        {
            bool isRemoved;
            lock (_children)
            {
                isRemoved = _children.Remove(child);
            }
            // ChildRemoved is raised only when the child was in the list.
            if (isRemoved)
            {
                ChildRemoved?.Invoke(child);
            }
        }

        public string GetFullName()
        {
            // Children of the root give their bare name, and deeper nodes join names with slashes,
            // as in "Trips/Italy" for Italy under Trips under the root.
            return Parent == null || Parent.IsRootNode ? Name : $"{Parent.GetFullName()}/{Name}";
        }

        public virtual void CreateChildNode()
        {
        }

        public virtual void Remove()
        {
            Remove(true);
        }

        public virtual void Remove(bool refreshImagesCount)
        {
            // The steps run in this order: mark the node removed, detach it from the parent, clear
            // caches down the tree, raise NodeRemoved, update the parent's counts, and finally
            // move the gallery to all photos if this node was current.
            IsRemoved = true;
            Parent?.RemoveChild(this);
            RemoveFromCache();
            // IsRemoved is already true when listeners hear of the removal.
            NodeRemoved?.Invoke(new NodeRemovedArgs(this));
            if (refreshImagesCount)
            {
                Parent?.UpdateImagesCount();
            }
            // IsSelected still compares with the node manager's current node, which the removal
            // has not changed.
            if (IsSelected)
            {
                NavigateAllPhotosCollection();
            }
        }

        public virtual void RemoveFromCache()
        {
            // The base clears nothing itself and only walks the children.
            foreach (CatalogNodeModel child in Children)
            {
                child.RemoveFromCache();
            }
        }

        public virtual Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            // In the base, binding only adds the images in memory, with gallery events.
            AddChildImageModels(images);
            return Task.CompletedTask;
        }

        public virtual void UnbindImagesFromNode(List<IDAMImageModel> images)
        {
            // Unbinding takes the images out of this node only, with events.
            RemoveImagesFromNode(images);
        }

        public virtual void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
        }

        public virtual void RemoveFromShortcuts()
        {
        }

        public virtual void ChangeVisibility(bool isVisible)
        {
            // The base only raises the event; it keeps no visibility state, and IsVisible stays
            // true.
            RaiseVisibilityChanged(isVisible);
        }

        public virtual bool GetIsDropAllowed()
        {
            return true;
        }

        public void StartEditName()
        {
            NodeRenameOperationStarted?.Invoke();
        }

        /// <summary>
        /// Renames the node where its kind allows it; listeners hear of the new name.
        /// </summary>
        public async Task RenameAsync(string newName)
        {
            // Blank names and the current name are ignored without calling the rename task.
            if (string.IsNullOrWhiteSpace(newName) || newName == Name)
            {
                return;
            }
            // Events follow only a successful rename. After ConfigureAwait(false), they may be
            // raised on a thread-pool thread.
            if (await CreateRenameTask(newName).ConfigureAwait(false))
            {
                RaiseNodeRenamed();
                RaiseTitleChanged();
            }
        }

        protected virtual Task<bool> CreateRenameTask(string newName)
        {
            // The base accepts any name and only stores it.
            _name = newName;
            return Task.FromResult(true);
        }

        #endregion

        #region Navigation and notices

        public void Select()
        {
            // Selection goes through the node manager's navigator; with no node manager nothing
            // happens.
            NodeManager?.NodeNavigator.SetCurrentNode(this);
        }

        public void NavigateAllPhotosCollection()
        {
            NodeManager?.NodeNavigator.SetAllPhotosAsCurrentNode();
        }

        /// <summary>
        /// Shows the node's images in the gallery again, when the gallery shows this node.
        /// </summary>
        public Task RefreshCurrentNodeAsync()
        {
            // Only the node the gallery shows, and only when it has an event manager, sends its
            // whole filtered list with UpdateAll.
            if (IsSelected && ContainerEventManager != null)
            {
                ContainerEventManager.RaiseGalleryImagesUpdated(ContainerEventManager.CreateImagesUpdatedArgs(GetFilteredNodeImages(), ImagesUpdateModeEnum.UpdateAll, this));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Tells the gallery and the images count of the images added.
        /// </summary>
        protected void RaiseImageAdded(IReadOnlyCollection<IDAMImageModel> images, bool addToEnd, bool updateImagesCount, bool updateGallery = true)
        {
            if (updateGallery && images.Count > 0 && ContainerEventManager != null)
            {
                if (addToEnd)
                {
                    // Adding to the end sends only the new images, while the other path also sends
                    // the full filtered list.
                    ContainerEventManager.RaiseGalleryImagesAddedToEnd(ContainerEventManager.CreateAddedToEndImagesArgs(images, this));
                }
                else
                {
                    ContainerEventManager.RaiseGalleryImagesAdded(ContainerEventManager.CreateAddedImagesArgs(GetFilteredNodeImages(), images, this));
                }
            }
            // Counts update even when the gallery is not told.
            if (updateImagesCount)
            {
                UpdateImagesCount();
            }
        }

        public void RaiseGalleryImagesAddedToEnd(IEnumerable<IDAMImageModel> imageModels)
        {
            // Raised whether or not this node is the current one.
            ContainerEventManager?.RaiseGalleryImagesAddedToEnd(ContainerEventManager.CreateAddedToEndImagesArgs(imageModels, this));
        }

        public void RaiseGalleryImagesRemoved(IReadOnlyCollection<IDAMImageModel> images)
        {
            ContainerEventManager?.RaiseGalleryImagesRemoved(ContainerEventManager.CreateImagesRemovedArgs(images, this));
        }

        public void RaiseImagesRemoved(IReadOnlyCollection<IDAMImageModel> imageModels, bool updateImagesCount = true)
        {
            // The gallery is told only of a non-empty list, while the count update does not depend
            // on it.
            if (imageModels.HasItems())
            {
                RaiseGalleryImagesRemoved(imageModels);
            }
            if (updateImagesCount)
            {
                UpdateImagesCount();
            }
        }

        public void RaiseNodeRenamed()
        {
            NodeRenamed?.Invoke();
        }

        public void RaiseTitleChanged()
        {
            TitleChanged?.Invoke();
        }

        protected void RaiseVisibilityChanged(bool isVisible)
        {
            VisibilityChanged?.Invoke(isVisible);
        }

        public override string ToString()
        {
            // A null name prints as an empty string.
            return Name ?? string.Empty;
        }

        #endregion
    }
}
