/*
 * Maintains suggested template collections for the open image, built from its classification
 * results. On each composer init it subscribes to the composer's classification changes and asks
 * for detection on the base layer. A new classification rebuilds SuggestedItems from all
 * categories, the purchased category and a marketplace suggestion, then raises
 * SuggestedItemsChanged and sends analytics. Composer loading clears the suggestions and the
 * remembered base layer, so the next request runs detection again. Deleting a template collection
 * always rebuilds the list, while a loaded purchased category rebuilds it only when it matches a
 * current suggestion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using JetBrains.Annotations;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.SuggestedItems;
using Luminar5.Core.Templates.SuggestedItems.Loggers;
using Luminar5.Core.Templates.UserTemplates;
using Prism.Events;

namespace Luminar5.Core.Templates;

public class TemplatesManager : ITemplatesManager,
    ISuggestedItemsProvider<INewTemplateCollectionModel>
{
    private readonly IImageComposerStorage _composerStorage;
    private readonly ISuggestedItemsFinder<INewTemplateCollectionModel> _suggestedItemsFinder;
    private readonly ITemplatesProvider _templatesProvider;
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Id of the base layer that detection was last requested for; it stops a second request for
    /// the same layer.
    /// </summary>
    [CanBeNull]
    private string _baseLayerId;

    public IReadOnlyCollection<INewTemplateCollectionModel> SuggestedItems { get; private set; }

    public event Action<IReadOnlyCollection<INewTemplateCollectionModel>> SuggestedItemsChanged;

    public IEnumerable<INewTemplateCategoryModel> Categories => _templatesProvider.GetAllCategories();

    public TemplatesManager(IImageComposerStorage composerStorage,
        ISuggestedItemsFinder<INewTemplateCollectionModel> suggestedItemsFinder, 
        ITemplatesProvider templatesProvider,
        ITemplateNotifier templateNotifier,
        IEventAggregator eventAggregator)
    {
        _composerStorage = composerStorage;
        _suggestedItemsFinder = suggestedItemsFinder;
        _templatesProvider = templatesProvider;
        _eventAggregator = eventAggregator;

        templateNotifier.PurchasedCategoryLoaded += OnPurchasedCategoryLoaded;
        templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;

        composerStorage.ComposerInit += OnComposerInit;
        composerStorage.ComposerLoading += OnComposerLoading;
    }

    /// <summary>
    /// Returns true only when a base layer with a new id is found and detection is requested. A
    /// repeated id returns false and changes nothing, and a missing composer or base layer clears
    /// the suggestions.
    /// </summary>
    public bool TryGetSuggestedItems()
    {
        var isChanged = false;
        ILayerModel layer = _composerStorage.CurrentImageComposer?.BaseLayer;
        if (layer != null && _baseLayerId != layer.Id)
        {
            _baseLayerId = layer.Id;
            _composerStorage.CurrentImageComposer.GetImageDetection(layer.Id);
            isChanged = true;
        }

        if (layer == null)
        {
            CleanSuggested();
        }

        return isChanged;
    }

    public IReadOnlyCollection<INewTemplateCollectionModel> GetDefaultItems() => 
        _suggestedItemsFinder.DefaultItems;

    private void CleanSuggested()
    {
        _baseLayerId = null;
        // Resetting the layer id along with the items lets detection run again for the same layer
        // after a reload.
        SuggestedItems = null;
    }

    private void OnComposerLoading()
    {
        CleanSuggested();
    }

    private void OnComposerInit(bool isRaw)
    {
        IImageComposer composer = _composerStorage.CurrentImageComposer;
        if (composer != null)
        {
            composer.ImageClassificationChanged += OnImageClassificationChanged;
        }

        TryGetSuggestedItems();
    }

    private void OnImageClassificationChanged()
    {
        UpdateSuggestedItems();
    }

    private void UpdateSuggestedItems()
    {
        var imageClassification = _composerStorage.CurrentImageComposer?.ImageClassificationResults.ImageClassification;
        // No composer or no classification yet leaves the current suggestions untouched.
        if (imageClassification == null)
        {
            return;
        }

        SuggestedItemsLogger.WriteOrderedClassifications(imageClassification);
        IEnumerable<INewTemplateCategoryModel> categories =
            Categories.Append(_templatesProvider.GetPurchasedCategory());
        IReadOnlyCollection<INewTemplateCollectionModel> suggestedItems =
            _suggestedItemsFinder.GetSuggestedItems(categories, imageClassification);
        INewTemplateCollectionModel marketplaceItem = _suggestedItemsFinder.GetMarketplaceSuggestedItem(
            _templatesProvider.GetMarketplaceCategory(),
            imageClassification);
        // The marketplace suggestion goes last and nulls are dropped, so a missing marketplace
        // item just shortens the array.
        SuggestedItems = suggestedItems.Append(marketplaceItem).WhereNotNull().ToArray();
        SuggestedItemsChanged?.Invoke(SuggestedItems);

        SendAnalytics(imageClassification);
    }

    private void OnPurchasedCategoryLoaded(
        IReadOnlyCollection<INewTemplateCollectionModel> purchasedCollections)
    {
        // Only the first purchased collection is matched by Guid; e.g. suggestions holding G and a
        // loaded list starting with G cause a rebuild, while an empty list or no suggestions skip
        // it.
        if (purchasedCollections is { Count: > 0 } &&
            SuggestedItems is { Count: > 0 } &&
            SuggestedItems.Any(x => x.Guid == purchasedCollections.First().Guid))
        {
            UpdateSuggestedItems();
        }
    }

    private void OnTemplateCollectionDeleted(INewTemplateCollectionModel model)
    {
        UpdateSuggestedItems();
    }

    private static void SendAnalytics(IReadOnlyDictionary<string, float> classifications)
    {
        Analytics.Send(AnalyticsEventsEnum.BlendingPreview, classifications);
    }
}
