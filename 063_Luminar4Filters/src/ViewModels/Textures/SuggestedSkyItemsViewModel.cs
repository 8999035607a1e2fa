/*
 * Builds the "For This Photo" row of suggested sky textures. The constructor seeds it with the
 * first three non-custom items of the parent's collection. UpdateItemsForDocument then reads the
 * document's sky classification scores and ranks promo, purchased and embedded categories against
 * them with GetBestCategoriesFrom. It draws one random resource from each picked category and
 * replaces the row's items on the dispatcher. The scores are cached in _imageClassifications,
 * which GetBestCategoriesFrom reads, so they are stored before any category is ranked.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.UI;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.Web.Interfaces;
using Luminar.Filters;
using Luminar.Filters.Helpers;
using Luminar.Filters.Interfaces;
using Luminar4.Filters.DataModels;
using Luminar4.Filters.Helpers;
using Luminar4.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels.Textures.DocumentInfo;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luminar4.Filters.ViewModels.Textures
{
    [FilterItemDisplay(Margin = FilterItemMargin.OneLine)]
    public class SuggestedSkyItemsViewModel : BaseImageTexturesViewModel
    {
        /// <summary>
        /// Row size: the constructor seeds this many items, and the category quotas below are
        /// computed from it.
        /// </summary>
        private const int _suggestedItemsNumber = 3;
        private readonly ITexturesModel _model;
        private readonly IDispatcher _dispatcher;
        private readonly IPreviewLoader _previewLoader;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IEventAggregator _eventAggregator;
        private readonly IProcessingStatusReporter _processingReporter;
        private readonly Action _initCategories;
        private readonly SuggestedSkyItemsCollectionViewModel _collection;
        /// <summary>
        /// Last classification seen, keyed by tag; it starts empty, so the first non-empty
        /// classification always counts as a change.
        /// </summary>
        private IReadOnlyDictionary<string, float> _imageClassifications = new Dictionary<string, float>();

        protected override string DefaultTextureBitmapName => "default_sky_image@2x.png";
        public BaseTextureItemsCollectionViewModel SuggestedSkies => TextureItemsCollection;
        public override string HeaderText { get; } = TranslatorExtension.Translate("For This Photo");
        public SkyReplacementTexturesViewModel Parent { get; }


        public SuggestedSkyItemsViewModel(
            ITexturesModel model,
            ISkyReplacementTexturesStorage storage,
            TextureLoader textureLoader,
            IAssetsLoader assetsLoader,
            IPreviewLoader previewLoader,
            IDispatcher dispatcher,

            SkyReplacementTexturesViewModel parent,
            IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter,
            IApplicationInfo applicationInfo)
            : base(model)
        {
            _model = model;
            _dispatcher = dispatcher;
            _previewLoader = previewLoader;
            _applicationInfo = applicationInfo;
            Parent = parent;
            _eventAggregator = eventAggregator;
            _processingReporter = processingReporter;

            var suggestedItems =
                Parent?.TextureItemsCollection?.TextureItems.OrEmptyIfNull().Where(x => !x.IsCustom).Take(_suggestedItemsNumber);

            _collection = new SuggestedSkyItemsCollectionViewModel(suggestedItems, model, storage, textureLoader, assetsLoader, previewLoader, eventAggregator, processingReporter);
            TextureItemsCollection = _collection;
            // Kept as a delegate so the parent's collection is read at each update, not at
            // construction.
            _initCategories = () => _collection.InitCategories(Parent?.TextureItemsCollection);

            FillInDefaultSuggestedTextureItems();
            RaisePropertyChanged(nameof(SuggestedSkies));
        }

        private void GetSuggestedSkies(IImageComposer imageComposer, bool isAssetLoaded)
        {
            var imageClassifications = imageComposer?.LayerDetection?.GetSkyClassification();
            // No composer, no layer detection or no classification leaves the current items
            // untouched.
            if (imageClassifications is null)
            {
                return;
            }

            // Skips the rebuild when the scores match the cached ones pair by pair in enumeration
            // order; isAssetLoaded forces a rebuild even then.
            if (imageClassifications.SequenceEqual(_imageClassifications) && !isAssetLoaded)
            {
                return;
            }

            _imageClassifications = imageClassifications;

            _initCategories();

            var promoCategories = TextureItemsCollection.PromoCategories;
            var purchasedCategories = TextureItemsCollection.PurchasedCategories;
            var embeddedCategories = TextureItemsCollection.EmbeddedCategories;

            // Without promo or embedded categories, nothing is rebuilt.
            if (promoCategories != null && embeddedCategories != null)
            {
                var promoSkyTextureIdentifiers = new List<ResourceCategory>();
                var purchasedSkyTextureIdentifiers = new List<ResourceCategory>();
                List<ResourceCategory> embeddedSkyTextureIdentifiers = null;

                // Quotas in this branch: outside the Chinese version, 1 promo plus 1 purchased
                // leaves 3 - 1 - 1 = 1 embedded; in the Chinese version promo is skipped, leaving
                // 2 embedded. A list can come back shorter when fewer categories exist.
                if (purchasedCategories.Any())
                {
                    if (!_applicationInfo.IsChineseVersion)
                    {
                        promoSkyTextureIdentifiers = GetBestCategoriesFrom(promoCategories.ToList(), 1);
                    }
                    purchasedSkyTextureIdentifiers = GetBestCategoriesFrom(purchasedCategories.ToList(), 1);
                    embeddedSkyTextureIdentifiers =
                        GetBestCategoriesFrom(embeddedCategories.ToList(), _suggestedItemsNumber - promoSkyTextureIdentifiers.Count - purchasedSkyTextureIdentifiers.Count);
                }
                else if (!promoCategories.Any())
                {
                    purchasedSkyTextureIdentifiers = GetBestCategoriesFrom(purchasedCategories.ToList(), 1);
                    embeddedSkyTextureIdentifiers = GetBestCategoriesFrom(embeddedCategories.ToList(), 1);
                }
                else if (!purchasedCategories.Any())
                {
                    if (!_applicationInfo.IsChineseVersion)
                    {
                        promoSkyTextureIdentifiers = GetBestCategoriesFrom(promoCategories.ToList(), 1);
                    }
                    embeddedSkyTextureIdentifiers = GetBestCategoriesFrom(embeddedCategories.ToList(), _suggestedItemsNumber - promoSkyTextureIdentifiers.Count);
                }

                // Order is embedded, then purchased, then promo, and each picked category
                // contributes one random resource.
                var suggestedItemsResource = embeddedSkyTextureIdentifiers.Concat(purchasedSkyTextureIdentifiers).Concat(promoSkyTextureIdentifiers)
                    .Select(GetRandom)
                    .ToList();

                // Tests the promo category list, not the promo picks, so the marketplace tile is
                // added only when there are no promo categories at all and something was picked.
                if (promoCategories.Count == 0 && suggestedItemsResource.Count != 0)
                {
                    suggestedItemsResource.Add(new MarketplaceSkyViewModel(_eventAggregator));
                }

                // Deferred query: texture view models are created and their thumbnails preloaded
                // only when it is enumerated. Non-texture items such as the marketplace tile pass
                // through unchanged.
                var suggestedTextures = suggestedItemsResource.Select(item =>
                {
                    if (item is IImageTextureItem resource)
                    {
                        var texture = _collection.CreateTextureItem(_model,
                            resource, _previewLoader, _eventAggregator, _processingReporter);
                        texture?.PreloadTextureThumbnails();
                        return texture;
                    }
                    return item;
                });

                // The item list is replaced through the dispatcher.
                _dispatcher.Invoke(() =>
                {
                    TextureItemsCollection.TextureItems.Replace(suggestedTextures);
                });
            }
        }

        public void UpdateItemsForDocument(IImageComposer imageComposer, bool isAssetLoaded = false)
        {
            // Categories are refreshed from the parent first, but only once promo categories
            // exist.
            if (_collection.PromoCategories != null)
            {
                _collection.SetCategories(Parent?.TextureItemsCollection);
            }
            GetSuggestedSkies(imageComposer, isAssetLoaded);
        }

        private ITextureItem GetRandom(ResourceCategory category)
        {
            // Shuffles the category's resources by random keys from a new Random and takes the
            // first; a category with no resources makes First throw.
            var random = new Random();
            return category.Resources.OrderBy(x => random.Next()).First();
        }

        /// <summary>
        /// Ranks categories by their tags against the cached scores, one tag position z at a time.
        /// At each position, only the categories with the highest score survive (ties within
        /// 1e-05). Narrowing continues while a leader's last tag index is beyond z. When narrowing
        /// stops, the set from the previous round is added to the result. If the result still falls
        /// short of count and categories remain, the search restarts at z = 0 over the rest, and
        /// the result is finally cut to count.
        /// </summary>
        private List<ResourceCategory> GetBestCategoriesFrom(List<ResourceCategory> categories, int count)
        {
            var resourceCategories = new List<ResourceCategory>(categories);
            var maxLength = 0;
            // z is the tag position being compared; maxLength carries across rounds and holds the
            // last tag index of a leading category.
            var z = 0;
            var result = new List<ResourceCategory>();

            while (true)
            {
                var theBestCategories = new List<ResourceCategory>();
                var theBestTag = 0.0f;

                foreach (var category in resourceCategories)
                {
                    if (z < category.Tags.Count)
                    {
                        var currentTag = category.Tags[z];
                        // A tag missing from the classification scores 0, which ties with the
                        // starting best score of 0.
                        var currentClassificationNumber = _imageClassifications.GetValueOrDefault(currentTag);
                        if (currentClassificationNumber > theBestTag)
                        {
                            theBestCategories.Clear();
                            maxLength = category.Tags.Count - 1;
                            theBestCategories.Add(category);
                            theBestTag = currentClassificationNumber;
                        }
                        else if (currentClassificationNumber.IsCloseTo(theBestTag, 1e-05))
                        {
                            theBestCategories.Add(category);
                            if (category.Tags.Count > maxLength)
                            {
                                maxLength = category.Tags.Count - 1;
                            }
                        }
                    }
                }

                // Example: A has tags [sunset, clouds], B has [sunset], C has [blue]; scores are
                // sunset 0.8, clouds 0.3, blue 0.5; count is 1. At z = 0, A and B tie at 0.8 and
                // maxLength is 1, so the set narrows to {A, B} and z becomes 1. At z = 1 only A
                // has a tag, and maxLength 1 is not above z, so {A, B} is added, the loop ends and
                // Take(1) returns A.
                if (theBestCategories.Count > 0 && maxLength > z)
                {
                    resourceCategories = new List<ResourceCategory>(theBestCategories);
                    z++;
                }
                else
                {
                    result.AddRange(resourceCategories);

                    // Stops once every category is in the result or the quota is met; an empty
                    // input list meets the first test on the first pass and yields an empty list.
                    if (result.Count == categories.Count || result.Count >= count)
                    {
                        break;
                    }

                    // The remaining categories compete again from the first tag for the rest of
                    // the quota.
                    resourceCategories = new List<ResourceCategory>(categories.Except(result));
                    z = 0;
                }
            }

            if (result.Count > count)
            {
                // A tied group can overshoot count, so the result is trimmed, keeping earlier
                // groups first.
                result = result.Take(count).ToList();
            }

            return result;
        }

        private void FillInDefaultSuggestedTextureItems()
        {
            // Preloads thumbnails for the seed items set by the constructor.
            TextureItemsCollection?.PreloadTextureThumbnails(TextureItemsCollection?.TextureItems);
        }
    }
}
