/*
 * Suggested sky list that works from texture items it is given, never offers adding new textures,
 * and groups skies into embedded, promo and purchased categories. Promo items are read from
 * storage; if storage has none, they are built from the model's promo resources and handed to
 * storage during construction. InitCategories performs the grouping only on its first call, while
 * SetCategories can be called directly to rebuild the groups from any list. Filtering clears the
 * current selection.
 */
using System.Collections.Generic;
using System.Linq;
using Luminar.Filters.Interfaces;
using Luminar4.Filters.DataModels;
using Luminar4.Filters.Models.Textures;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Web.Interfaces;
using Prism.Events;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class SuggestedSkyItemsCollectionViewModel : BaseTextureItemsCollectionViewModel
    {
        /// <summary>
        /// Promo items are fixed at construction, and SetCategories reads them on every run.
        /// </summary>
        private readonly List<ITextureItem> _promoTextures;
        private readonly ISkyReplacementTexturesStorage _storage;
        private readonly ITexturesModel _model;
        /// <summary>
        /// Set by the first InitCategories call, so later calls through that method return without
        /// regrouping.
        /// </summary>
        private bool _isInited;
        private readonly IAssetsLoader _assetsLoader;

        protected override bool IsAddNewTextureAvailable => false;

        public SuggestedSkyItemsCollectionViewModel(IEnumerable<ITextureItem> textureItems, ITexturesModel model,
            ISkyReplacementTexturesStorage storage, TextureLoader textureLoader, IAssetsLoader assetsLoader,
            IPreviewLoader previewLoader, IEventAggregator eventAggregator, IProcessingStatusReporter processingReporter)
            : base(textureItems, model, storage, textureLoader, previewLoader, eventAggregator, processingReporter)
        {
            _model = model;
            _storage = storage;
            _assetsLoader = assetsLoader;

            // Items from storage are used when present; otherwise they are built from the model
            // and passed to storage.
            _promoTextures = _storage.PromoTextureItems ?? GetPromoTextureItems();
        }

        public void InitCategories(BaseTextureItemsCollectionViewModel textureItemsCollection)
        {
            if (_isInited)
            {
                return;
            }

            _isInited = true;
            SetCategories(textureItemsCollection);
        }

        public void SetCategories(BaseTextureItemsCollectionViewModel textureItemsCollection)
        {
            // A null list leaves all three category sets unchanged.
            if (textureItemsCollection != null)
            {
                // A null result and null entries are dropped before building the set used to hide
                // promo skies the user already owns.
                var purchasedMarketplaceAssets = _assetsLoader.GetPurchasedMarketplaceAssets()
                    .OrEmptyIfNull().WhereNotNull().ToHashSet();

                var allItems = textureItemsCollection.AllTextureItems.OfType<SkyTextureViewModel>().ToLookup(
                    x => x.Category);

                // Each lookup group has at least one item, so First() cannot fail. Each category
                // takes its tags from the first item in its group.
                EmbeddedCategories = allItems.Select(x => new ResourceCategory(x, x.First().Tags)).ToList().AsReadOnly();

                // A promo sky is hidden only when a purchased asset has the same Id and is
                // Installed. For example, a matching purchase with Installed false leaves the
                // promo item in its category.
                var promoItems = _promoTextures.OfType<SkyTextureViewModel>()
                    .Where(x => !purchasedMarketplaceAssets.Any(y => x.Identifier == y.Id && y.Installed))
                    .ToLookup(x => x.Category);

                PromoCategories = promoItems.Select(x => new ResourceCategory(x, x.First().Tags)).ToList().AsReadOnly();

                // Purchased categories come from the source list's purchased items, grouped by
                // Category in the same way as the embedded ones.
                var purchasedItems = textureItemsCollection.PurchasedTextureItems.OfType<SkyTextureViewModel>().ToLookup(
                    x => x.Category);

                PurchasedCategories = purchasedItems.Select(x => new ResourceCategory(x, x.First().Tags)).ToList().AsReadOnly();
            }
        }

        protected override BaseImageTextureViewModel CreateImageTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo,
            IPreviewLoader previewLoader, IEventAggregator eventAggregator, IProcessingStatusReporter processingReporter)
        {
            // Promo resources get the promo item type, which also receives the event aggregator;
            // all other resources become plain suggested items.
            if (resourceInfo.IsPromo)
            {
                return new SuggestedSkyPromoTextureViewModel(model, resourceInfo, previewLoader, eventAggregator, processingReporter);
            }

            return new SuggestedSkyTextureViewModel(model, resourceInfo, previewLoader, processingReporter);
        }

        protected override IEnumerable<ITextureItem> GetTextures()
        {
            // Returns the current TextureItems as they stand.
            return TextureItems;
        }

        internal override void FilterTextures(string key)
        {
            base.FilterTextures(key);

            // The selection is cleared after each filter pass.
            SelectedImageTexture = null;
        }

        private List<ITextureItem> GetPromoTextureItems()
        {
            var items = GetTextureItems(_model.GetPromoResources());
            // Hands the newly built items to storage before returning them as a list.
            _storage.UpdatePromoItems(items);

            return items.ToList();
        }
    }
}
