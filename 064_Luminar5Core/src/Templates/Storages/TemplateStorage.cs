/*
 * Keeps one shared registry of template, collection and category models, keyed by GUID string.
 * Each model is built through its factory the first time its identifier is seen, and identifiers
 * that are not GUIDs yield null instead of a model. Lookup methods read the three dictionaries by
 * key, and the "get all" methods return their values sorted by SortedItemComparer. Delete events,
 * subscribed in the constructor, remove models from the dictionaries and from the collections or
 * purchased category that hold them. The purchased and marketplace categories are built once and
 * are never placed in the category dictionary.
 */
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Comparers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Images.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Luminar5.Core.Templates.Deserializing.Configs;

namespace Luminar5.Core.Templates.Storages
{
    internal class TemplateStorage : ITemplateStorage
    {
        /// <summary>
        /// Shared by all instances and used as the key comparer of all three dictionaries, so every
        /// lookup and duplicate check follows its notion of equal GUID strings.
        /// </summary>
        private static readonly GuidStringComparer GuidComparer = new GuidStringComparer();
        private readonly SortedItemComparer _comparer = new SortedItemComparer();
        private readonly TemplateCategoryFactory _templateCategoryFactory;
        private readonly TemplateCollectionFactory _templateCollectionFactory;
        private readonly ITemplateModelFactory _templateFactory;
        private readonly ITemplateResourceImagesProvider _imagesProvider;

        private readonly ITemplateCategoryModel _purchasedTemplatesCategoryModel;
        private readonly ITemplateCategoryModel _marketplaceTemplatesCategoryModel;

        private readonly ConcurrentDictionary<string, ITemplateModel> _allTemplates =
            new ConcurrentDictionary<string, ITemplateModel>(GuidComparer);

        private readonly ConcurrentDictionary<string, ITemplateCategoryModel> _allCategories =
            new ConcurrentDictionary<string, ITemplateCategoryModel>(GuidComparer);

        private readonly ConcurrentDictionary<string, ITemplateCollectionModel> _allCollections =
            new ConcurrentDictionary<string, ITemplateCollectionModel>(GuidComparer);

        public TemplateStorage(TemplateCategoryFactory templateCategoryFactory,
            ITemplateNotifier templateNotifier,
            TemplateCollectionFactory templateCollectionFactory,
            ITemplateModelFactory templateFactory,
            ITemplateResourceImagesProvider imagesProvider)
        {
            _templateCategoryFactory = templateCategoryFactory;
            _templateCollectionFactory = templateCollectionFactory;

            // Subscribing here ties removal to the notifier's events; no method in this class
            // unsubscribes.
            templateNotifier.TemplateDeleted += OnTemplateDeleted;
            templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;

            _templateFactory = templateFactory;
            _imagesProvider = imagesProvider;

            // One config with an empty identifier and no entries is shared by both special
            // categories, which get no image and order -1.
            var config = new CategoryConfig(string.Empty, Enumerable.Empty<string>());

            _purchasedTemplatesCategoryModel =
                _templateCategoryFactory.CreateCategory(null, config, -1);
            _marketplaceTemplatesCategoryModel =
                _templateCategoryFactory.CreateCategory(null, config, -1);
        }

        public async Task<ITemplateCategoryModel> CreateCategoryAsync(
            IEnumerable<ITemplateCollectionModel> templateGroupModels,
            ICategoryConfig config, int order)
        {
            ITemplateCategoryModel categoryModel = null;

            var identifier = config.Identifier;
            if (identifier.IsGuid())
            {
                // The image is loaded before GetOrAdd, so it is fetched even when the identifier
                // already has a category and the factory is not called.
                var image = await _imagesProvider.GetCategoryImageAsync(config.Identifier).FreeContext();
                categoryModel = _allCategories.GetOrAdd(identifier, k => _templateCategoryFactory.CreateCategory(image, config, order));
                // AddChildren runs on whichever model is stored, so a second call with the same
                // identifier adds its collections to the existing category.
                categoryModel.AddChildren(templateGroupModels);
            }

            return categoryModel;
        }

        public Task<ITemplateCategoryModel> CreateCategoryAsync(CategoryConfig config, int order)
        {
            return CreateCategoryAsync(Enumerable.Empty<ITemplateCollectionModel>(), config, order);
        }

        public ITemplateCollectionModel CreateCollection(List<ITemplateModel> templates,
            IDirectoryInfo directory,
            ICollectionConfig config,
            LazyImageControl bigImage,
            LazyImageControl smallImage,
            int order)
        {
            var identifier = config.Identifier;
            // The first call for an identifier wins; later calls return the stored collection and
            // their templates, directory and images go unused.
            return identifier.IsGuid()
                ? _allCollections.GetOrAdd(identifier,
                    k => _templateCollectionFactory.CreateCollection(templates, directory, config, bigImage, smallImage, order))
                : null;
        }

        public ITemplateModel CreateTemplate(IFiltersGroupDTO filtersGroup, 
            LazyImageControl image, 
            IDirectoryInfo directoryInfo, int order)
        {
            var uuid = filtersGroup?.Uuid;
            // Unlike categories and collections, an identifier that is already stored returns null
            // rather than the existing model, so a non-null result always means this call added
            // the entry.
            if (uuid != null && uuid.IsGuid() && !_allTemplates.ContainsKey(uuid))
            {
                var templateModel = _allTemplates.GetOrAdd(uuid,
                    k => _templateFactory.CreateTemplate(filtersGroup, image, directoryInfo, order));
                return templateModel;
            }

            return null; 
        }

        public ITemplateModel GetTemplateByGuid(string guid)
        {
            ITemplateModel model = null;
            // A non-GUID string returns null without touching the dictionary.
            if (guid.IsGuid())
            {
                _allTemplates.TryGetValue(guid, out model);
            }

            return model;
        }

        public bool TryGetCategory(string guid, out ITemplateCategoryModel categoryModel)
        {
            // Clearing the out value first keeps it null on both failure paths, the non-GUID check
            // and a missed lookup.
            categoryModel = null;
            return guid.IsGuid() && _allCategories.TryGetValue(guid, out categoryModel);
        }

        public bool TryGetCollection(string guid, out ITemplateCollectionModel collection)
        {
            collection = null;
            return guid.IsGuid() && _allCollections.TryGetValue(guid, out collection);
        }

        /// <summary>
        /// Sorting happens on each enumeration over a snapshot of the values, so later additions or
        /// removals do not disturb a sequence already being read.
        /// </summary>
        public IEnumerable<ITemplateModel> GetAllTemplates() =>
            _allTemplates.Values.OrderBy(x => x, _comparer);

        public IEnumerable<ITemplateCollectionModel> GetAllCollections() => _allCollections.Values.OrderBy(x => x, _comparer);

        public IEnumerable<ITemplateCategoryModel> GetAllCategories() => _allCategories.Values.OrderBy(x => x, _comparer);

        public ITemplateCategoryModel GetPurchasedCategory() => _purchasedTemplatesCategoryModel;
        public ITemplateCategoryModel GetMarketplaceCategory() => _marketplaceTemplatesCategoryModel;

        private void OnTemplateDeleted(ITemplateModel templateModel)
        {
            // Removal is by the model's Guid; a template absent from the dictionary is still
            // removed from every collection below.
            _allTemplates.TryRemove(templateModel.Guid, out _);
            DeleteTemplateFromCollection(templateModel);
        }

        private void DeleteTemplateFromCollection(ITemplateModel templateModel)
        {
            // Every stored collection is asked to drop the template, whether or not it contains
            // it.
            foreach (var collection in _allCollections.Values)
            {
                collection.RemoveChild(templateModel);
            }
        }

        private void OnTemplateCollectionDeleted(ITemplateCollectionModel collectionModel)
        {
            _allCollections.TryRemove(collectionModel.Guid, out _);
            // Of the categories, only the purchased one is updated here; the marketplace category
            // and the stored categories are not touched.
            if (_purchasedTemplatesCategoryModel.Children.Contains(collectionModel))
            {
                _purchasedTemplatesCategoryModel.RemoveChild(collectionModel);
            }
        }
    }
}
