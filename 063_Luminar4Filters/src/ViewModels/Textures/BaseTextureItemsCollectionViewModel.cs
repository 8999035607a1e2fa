/*
 * Maintains a texture picker's items: a master list of texture view models built from the model's
 * custom, purchased, X-membership and built-in resources plus an optional add-texture tile, and an
 * observable copy filtered by category for the view. The master list comes from shared storage
 * when cached there, or else it is built and saved to storage without the tile. Category
 * filtering, custom-texture resync and purchased or X-membership rebuilds all change the master
 * list, then re-run the filter, which also re-selects the model's current texture. Subclasses
 * create the concrete item view models and may narrow resources or place the tile first.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Services;
using Common.MVVM;
using Luminar.Filters.Helpers;
using Luminar.Filters.Interfaces;
using Luminar4.Filters.DataModels;
using Luminar4.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Luminar4.Filters.ViewModels.Textures
{
    public abstract class BaseTextureItemsCollectionViewModel : ObservableItem, IPopupItem
    {
        private readonly ITexturesModel _model;
        private readonly ITexturesStorage _storage;
        private readonly TextureLoader _textureLoader;
        private readonly IPreviewLoader _previewLoader;
        private readonly IEventAggregator _eventAggregator;
        private readonly IProcessingStatusReporter _processingReporter;
        /// <summary>
        /// Items whose category is "Purchased Skies", taken once from the master list by the public
        /// constructor; later purchased rebuilds do not touch it.
        /// </summary>
        private readonly List<ITextureItem> _purchasedTextures;
        /// <summary>
        /// Master list in display order; TextureItems shows a filtered copy of it, refreshed
        /// through FilterTextures after changes.
        /// </summary>
        private readonly List<ITextureItem> _allTextures;
        private IImageTextureItem _selectedItem;
        /// <summary>
        /// Last key passed to FilterTextures; null or empty means no category filter.
        /// </summary>
        private string? _selectedCategoryKey;
        /// <summary>
        /// Once-only guard for PreloadThumbnails (non-custom items); purchased and X-membership
        /// rebuilds clear it so new items get previews.
        /// </summary>
        private bool _areDefaultTexturesInitialized;
        /// <summary>
        /// Once-only guard for InitializeDefaultTextures, which preloads the custom items.
        /// </summary>
        private bool _areCustomTexturesInitialized;

        public event Action SelectedTextureChanged;

        public RangeObservableCollection<ITextureItem> TextureItems { get; }
        public IReadOnlyCollection<ITextureItem> AllTextureItems => _allTextures;
        public IReadOnlyCollection<ITextureItem> PurchasedTextureItems => _purchasedTextures;
        public IReadOnlyList<ResourceCategory> EmbeddedCategories { get; protected set; }
        public IReadOnlyList<ResourceCategory> PromoCategories { get; protected set; }
        public IReadOnlyList<ResourceCategory> PurchasedCategories { get; protected set; }
        protected virtual bool IsAddNewTextureAvailable => true;
        protected virtual bool IsAddNewTextureToEnd => true;

        public IImageTextureItem SelectedImageTexture
        {
            get => _selectedItem;
            set
            {
                // The old item is cleared before assignment, then the new one is marked selected
                // and applying; a null on either side is skipped, and assigning the same item does
                // nothing.
                if (_selectedItem != value)
                {
                    _selectedItem?.SetIsApplying(false);
                    _selectedItem?.SetIsSelected(false);
                    SetProperty(ref _selectedItem, value);
                    _selectedItem?.SetIsSelected(true);
                    _selectedItem?.SetIsApplying(true);
                    _selectedItem?.UpdateIsApplying();
                }
            }
        }

        protected abstract BaseImageTextureViewModel CreateImageTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo, IPreviewLoader previewLoader, IEventAggregator eventAggregator, IProcessingStatusReporter processingStatusReporter);

        public BaseTextureItemsCollectionViewModel(
            ITexturesModel model,
            ITexturesStorage storage,
            TextureLoader textureLoader,
            IPreviewLoader previewLoader,
            IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter)
        {
            _model = model;
            _storage = storage;
            _textureLoader = textureLoader;
            _previewLoader = previewLoader;
            _eventAggregator = eventAggregator;
            _processingReporter = processingReporter;

            // Reuses the cached list from storage when present, otherwise builds it from the
            // model.
            _allTextures = GetAllTextures();
            _purchasedTextures = _allTextures.Where(x => x.Category == "Purchased Skies").ToList();
            TextureItems = new RangeObservableCollection<ITextureItem>(_allTextures);
        }

        protected BaseTextureItemsCollectionViewModel(
            IEnumerable<ITextureItem> textureItems,
            ITexturesModel model,
            ISkyReplacementTexturesStorage storage,
            TextureLoader textureLoader,
            IPreviewLoader previewLoader,
            IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter)
        {
            _model = model;
            _storage = storage;
            _textureLoader = textureLoader;
            _previewLoader = previewLoader;
            _eventAggregator = eventAggregator;
            _processingReporter = processingReporter;

            // Rebuilds another collection's image items as view models of this subclass's type;
            // items that are not image items, such as the add tile, are dropped, and storage is
            // not written.
            _allTextures = CreateTexturesFromExistingItems(textureItems);
            TextureItems = new RangeObservableCollection<ITextureItem>(_allTextures);
        }

        /// <summary>
        /// Preloads previews for non-custom items on the first call only, until a purchased or
        /// X-membership rebuild resets the flag.
        /// </summary>
        internal void PreloadThumbnails()
        {
            if (!_areDefaultTexturesInitialized)
            {
                _areDefaultTexturesInitialized = true;
                var textures = _allTextures.Where(x => !x.IsCustom);
                PreloadTextureThumbnails(textures);
            }
        }

        /// <summary>
        /// An empty name clears the selection, otherwise the matching item is selected; whenever
        /// TextureItems is set, SelectedTextureChanged is raised afterwards.
        /// </summary>
        public void UpdateSelection(string? textureName)
        {
            if (TextureItems != null)
            {
                if (string.IsNullOrEmpty(textureName))
                {
                    SelectedImageTexture = null;
                }
                else
                {
                    var item = GetTextureItemByName(textureName);
                    // A name not in the list yields a new view model for the model's current
                    // texture, selected but not added to any list; with the add tile disabled the
                    // selection becomes null instead.
                    if (item == null && IsAddNewTextureAvailable)
                    {
                        item = CreateImageTextureViewModel(_model, _model.CurrentTexture, _previewLoader, _eventAggregator, _processingReporter);
                        item.PreloadTextureThumbnailsAsync();
                    }

                    SelectedImageTexture = item;
                }

                RaiseSelectedTextureChanged();
            }
        }

        /// <summary>
        /// Hands the model to each image item held in storage; does nothing when storage has no
        /// list yet.
        /// </summary>
        internal void UpdateModel()
        {
            var texturesItems = _storage.AllTextureItems;
            if (texturesItems == null)
            {
                return;
            }

            texturesItems.OfType<IImageTextureItem>().ToList().ForEach(item =>
            {
                item.UpdateModel(_model);
            });
        }

        /// <summary>
        /// Preloads previews for custom items, only on the first call.
        /// </summary>
        internal void InitializeDefaultTextures()
        {
            if (!_areCustomTexturesInitialized)
            {
                _areCustomTexturesInitialized = true;
                var textures = _allTextures.Where(x => x.IsCustom);
                PreloadTextureThumbnails(textures);
            }
        }

        /// <summary>
        /// Diffs the model's custom resources against the custom items in the master list, matched
        /// by path and category, adds missing ones, removes stale ones and returns true if either
        /// happened. The add tile is left out so it is never removed.
        /// </summary>
        internal bool TryUpdateCustomTextures()
        {
            bool wasUpdated = false;

            var customResources = _model.GetCustomResources().ToArray();
            var customTextures = _allTextures.Where(x => x.IsCustom && x is not AddTextureViewModel);

            // Both sets are materialized before any change, because customTextures is a lazy query
            // over the very list the add and remove steps modify.
            var resourcesForAdd = customResources
                .Where(r => !customTextures.Any(t => IsTextureCreatedFromResource(t, r)))
                .ToArray();

            var texturesForRemove = customTextures
                .Where(t => !customResources.Any(r => IsTextureCreatedFromResource(t, r)))
                .ToArray();

            if (resourcesForAdd.HasItems())
            {
                AddOrReplaceTextures(resourcesForAdd, IsAddNewTextureToEnd);
                wasUpdated = true;
            }

            if (texturesForRemove.HasItems())
            {
                RemoveTextures(texturesForRemove);
                wasUpdated = true;
            }

            return wasUpdated;
        }

        /// <summary>
        /// A null or empty key shows the whole master list, any other key only items with exactly
        /// that category. The selection is then resolved from the model's texture name against all
        /// textures, so it may be an item the filter hides, or null; no selection event is raised
        /// here.
        /// </summary>
        internal virtual void FilterTextures(string? key)
        {
            _selectedCategoryKey = key;
            var itemsToFilter = key.IsNullOrEmpty() ?
                _allTextures :
                _allTextures.Where(texture => texture.Category == key);
            TextureItems.Replace(itemsToFilter);
            SelectedImageTexture = GetTextureItemByName(_model.TextureName);
        }

        internal void ShowAllTextures()
        {
            FilterTextures(string.Empty);
        }

        /// <summary>
        /// Unlike ShowAllTextures, also clears the selection and raises SelectedTextureChanged.
        /// </summary>
        internal void Reset()
        {
            _selectedCategoryKey = string.Empty;
            TextureItems.Replace(_allTextures);
            SelectedImageTexture = null;
            RaiseSelectedTextureChanged();
        }

        /// <summary>
        /// Builds an item of this subclass's type from an existing item's resource and carries over
        /// its loaded preview.
        /// </summary>
        internal IImageTextureItem CreateTextureItem(
            ITexturesModel model,
            IImageTextureItem item,
            IPreviewLoader previewLoader,
            IEventAggregator eventAggregator,
            IProcessingStatusReporter processingStatusReporter)
        {
            var result = CreateImageTextureViewModel(model, item.GetResourceInfo(), previewLoader, eventAggregator, processingStatusReporter);
            result.TexturePreview = item.TexturePreview;
            return result;
        }

        internal void PreloadTextureThumbnails(IEnumerable<ITextureItem> textures)
        {
            foreach (var texture in textures)
            {
                if (texture is IImageTextureItem item)
                {
                    item.PreloadTextureThumbnailsAsync();
                }
            }
        }

        /// <summary>
        /// Order: custom, purchased and X-membership resources, each sorted newest file first by
        /// creation time, then built-in resources in model order, then the add tile at the end or
        /// the start. Nulls are dropped and the result is saved to storage without the tile.
        /// </summary>
        private List<ITextureItem> GetTextureItems()
        {
            var XMembershipResources = GetTextureItems(_model.GetXMembershipResources()).OrderByDescending(x => new FileInfo(x.FullName).CreationTime);
            var purchasedResources = GetTextureItems(_model.GetPurchasedResources()).OrderByDescending(x => new FileInfo(x.FullName).CreationTime);
            var resources = GetTextureItems(_model.GetResources());
            // Zero or one element: empty when the add tile is disabled.
            var addTextureViewModel = CreateAddTextureViewModel().ToSingleItemList().OrEmptyIfNull();

            var textures = GetTextureItems(_model.GetCustomResources()).OrderByDescending(x => new FileInfo(x.FullName).CreationTime)
            .Concat(purchasedResources)
            .Concat(XMembershipResources)
            .Concat(resources)
            .ToList();

            if (IsAddNewTextureToEnd)
            {
                textures.AddRange(addTextureViewModel);
            }
            else
            {
                textures.InsertRange(0, addTextureViewModel);
            }

            var result = textures.WhereNotNull().ToList();
            UpdateTextureStorage(result);

            return result;
        }

        /// <summary>
        /// Replaces the X-membership items in place, preloads previews again and refreshes the
        /// visible list when that category or no category is shown.
        /// </summary>
        protected void UpdateXMembershipItems()
        {
            _allTextures.RemoveAll(x => x is BaseImageTextureViewModel { IsMembership: true });
            InitXMembershipItems();
            _areDefaultTexturesInitialized = false;
            PreloadThumbnails();
            UpdateFilteredItems("X Membership Skies");
        }

        protected void InitXMembershipItems()
        {
            var XMembershipResources = GetTextureItems(_model.GetXMembershipResources());

            // X-membership items go right after the last purchased item, or after the last custom
            // item when there is none; with neither, the index stays -1 and they are inserted at
            // the front.
            var purchasedElementIndex = _allTextures.FindLastIndex(x => x is BaseImageTextureViewModel { IsPurchased: true });

            if (purchasedElementIndex == -1)
            {
                purchasedElementIndex = _allTextures.FindLastIndex(x => x is BaseImageTextureViewModel { IsCustom: true });
            }

            _allTextures.InsertRange(purchasedElementIndex + 1, XMembershipResources);
            UpdateTextureStorage(_allTextures);
        }

        protected void UpdatePurchasedItems()
        {
            _allTextures.RemoveAll(x => x is BaseImageTextureViewModel { IsPurchased: true });
            var orderedPurchasedResources = GetTextureItems(_model.GetPurchasedResources()).OrderByDescending(x => new FileInfo(x.FullName).CreationTime);

            // Purchased items are reinserted newest first after the last custom item; with no
            // custom items, -1 + 1 puts them at index 0.
            var customElementIndex = _allTextures.FindLastIndex(x => x is BaseImageTextureViewModel { IsCustom: true });

            _allTextures.InsertRange(customElementIndex + 1, orderedPurchasedResources);
            _areDefaultTexturesInitialized = false;
            PreloadThumbnails();
            UpdateFilteredItems("Purchased Skies");
            UpdateTextureStorage(_allTextures);
        }

        /// <summary>
        /// Applies the subclass Filter, drops null resources and wraps each in a new view model;
        /// the query is lazy, so each enumeration creates new instances.
        /// </summary>
        protected IEnumerable<ITextureItem> GetTextureItems(IEnumerable<ResourceInfo>? resources)
        {
            return Filter(resources.OrEmptyIfNull())
                .WhereNotNull()
                .Select(item => CreateImageTextureViewModel(_model, item, _previewLoader, _eventAggregator, _processingReporter));
        }

        protected virtual AnalyticsEventsEnum GetAddTextureAnalyticsEvent()
        {
            return AnalyticsEventsEnum.SkyLibraryAdd;
        }

        private AddTextureViewModel? CreateAddTextureViewModel()
        {
            if (IsAddNewTextureAvailable)
            {
                var addItem = new AddTextureViewModel(_model, _textureLoader, IsAddNewTextureToEnd);
                // A texture added through the tile enters the master list through
                // AddOrReplaceTexture.
                addItem.NewTextureAdded += AddOrReplaceTexture;
                return addItem;
            }

            return null;
        }

        protected virtual IEnumerable<ResourceInfo> Filter(IEnumerable<ResourceInfo> items)
        {
            return items;
        }

        /// <summary>
        /// A cached storage list gets a new add tile appended or prepended; only a cache miss goes
        /// through the full build.
        /// </summary>
        private List<ITextureItem> GetAllTextures()
        {
            var textureItems = _storage.AllTextureItems;
            if (textureItems == null)
            {
                return GetTextureItems();
            }

            return IsAddNewTextureToEnd
                ? textureItems.Append(CreateAddTextureViewModel()).ToList()
                : textureItems.Prepend(CreateAddTextureViewModel()).ToList();
        }

        private IImageTextureItem? GetTextureItemByName(string? textureName)
        {
            // Exact match on optional data info wins; otherwise a path substring is tried with
            // colons turned into backslashes, e.g. "Skies:Blue" looks for "Skies\Blue" in
            // FullName.
            if (!string.IsNullOrEmpty(textureName))
            {
                var textureItems = GetTextures().OfType<IImageTextureItem>();
                return textureItems.FirstOrDefault(x => x.GetOptionalDataInfo() == textureName)
                        ?? textureItems.FirstOrDefault(x => x.FullName.Contains(textureName.Replace(":", "\\")));
            }

            return null;
        }

        protected virtual IEnumerable<ITextureItem> GetTextures()
        {
            return _allTextures;
        }

        private void UpdateFilteredItems(string categoryName)
        {
            // Re-filters only when the changed category is the one shown or no filter is active,
            // keeping the current key.
            if (_selectedCategoryKey == categoryName || string.IsNullOrEmpty(_selectedCategoryKey))
            {
                FilterTextures(_selectedCategoryKey);
            }
        }

        private void AddOrReplaceTexture(ResourceInfo resourceInfo, bool isEndPosition)
        {
            AddOrReplaceTextures(resourceInfo.ToSingleItemList(), isEndPosition);
        }

        /// <summary>
        /// An existing item from the same path and category is replaced. With the tile at the end,
        /// new items go to index 0; with it first, to index 1 just after it. Every resource lands
        /// at the same index, so the last one processed ends up first. Nothing happens when the
        /// master list is empty.
        /// </summary>
        private void AddOrReplaceTextures(IEnumerable<ResourceInfo> resourceInfos, bool isEndPosition)
        {
            if (_allTextures.Count > 0)
            {
                foreach (var resourceInfo in resourceInfos)
                {
                    var existingElement = _allTextures.FirstOrDefault(x => IsTextureCreatedFromResource(x, resourceInfo));
                    if (existingElement != null)
                    {
                        _allTextures.Remove(existingElement);
                    }

                    var newItem = CreateImageTextureViewModel(_model, resourceInfo, _previewLoader, _eventAggregator, _processingReporter);
                    newItem.PreloadTextureThumbnailsAsync();

                    _allTextures.Insert(isEndPosition ? 0 : 1, newItem);
                }

                FilterTextures(_selectedCategoryKey);
            }
        }

        /// <summary>
        /// Removes by reference, then refreshes the visible list; an empty input or master list is
        /// a no-op.
        /// </summary>
        private void RemoveTextures(IReadOnlyCollection<ITextureItem> textureItems)
        {
            if (_allTextures.Count > 0 && textureItems.HasItems())
            {
                textureItems.ForEachNullSafe(x =>
                {
                    _allTextures.Remove(x);
                });

                FilterTextures(_selectedCategoryKey);
            }
        }

        private void RaiseSelectedTextureChanged()
        {
            SelectedTextureChanged?.Invoke();
        }

        /// <summary>
        /// Path and category must both match, so the same file in two categories counts as two
        /// textures.
        /// </summary>
        private bool IsTextureCreatedFromResource(ITextureItem texture, ResourceInfo resource)
        {
            return texture.FullName == resource.FilePath && texture.Category == resource.Category;
        }

        private List<ITextureItem> CreateTexturesFromExistingItems(IEnumerable<ITextureItem> textureItems)
        {
            var existingImageTextureItems = textureItems.OfType<IImageTextureItem>();
            var newItems = existingImageTextureItems
                .Select(item => CreateTextureItem(_model, item, _previewLoader, _eventAggregator, _processingReporter))
                .OfType<ITextureItem>()
                .ToList();
            return newItems;
        }

        /// <summary>
        /// The add tile is excluded, so the cached list holds only textures; GetAllTextures adds a
        /// new tile when reading it back.
        /// </summary>
        private void UpdateTextureStorage(List<ITextureItem> allTextures)
        {
            _storage.UpdateAllItems(allTextures.Where(x => x is not AddTextureViewModel));
        }
    }
}
