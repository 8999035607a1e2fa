/*
 * Holds the in-memory registry of templates, collections and categories in three concurrent
 * dictionaries keyed by guid string through one shared GuidStringComparer. The create methods work
 * as get-or-add. Category and collection methods return null for identifiers that are not guids,
 * while CreateTemplate does no such check. A stored template or collection from another directory
 * that is not Purchased is replaced, and the change is reported. The purchased, marketplace and
 * XMembership categories are built at construction and kept outside the category map, and notifier
 * delete events remove entries.
 */
using System.Collections.Concurrent;
using System.IO.Abstractions;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Comparers;
using Common.Infrastructure.Images;
using Common.Web.Interfaces;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using CategoriesConfig = Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;

namespace Luminar5.Core.Templates.Storages;

internal class NewTemplateStorage : INewTemplateStorage
{
	private readonly NewTemplateCategoryFactory _templateCategoryFactory;

	private readonly NewTemplateCollectionFactory _templateCollectionFactory;

	private readonly INewTemplateModelFactory _templateFactory;

	private readonly ITemplateResourceImagesProvider _imagesProvider;

	private readonly IPresetsStorage _presetsStorage;

	private readonly ITemplateReporter _templateReporter;

	/// <summary>
	/// The getters sort with this comparer, because dictionary enumeration order is unspecified.
	/// </summary>
	private readonly SortedItemComparer _comparer = new SortedItemComparer();

	private readonly INewTemplateCategoryModel _purchasedTemplatesCategoryModel;

	private readonly INewTemplateCategoryModel _xMembershipTemplatesCategoryModel;

	/// <summary>
	/// The static GuidComparer is declared below, but static fields are initialized before any
	/// instance field initializer runs, so it is already set here.
	/// </summary>
	private readonly ConcurrentDictionary<string, INewTemplateModel> _allTemplates = new ConcurrentDictionary<string, INewTemplateModel>((IEqualityComparer<string>)GuidComparer);

	private readonly ConcurrentDictionary<string, INewTemplateCategoryModel> _allCategories = new ConcurrentDictionary<string, INewTemplateCategoryModel>((IEqualityComparer<string>)GuidComparer);

	private readonly ConcurrentDictionary<string, INewTemplateCollectionModel> _allCollections = new ConcurrentDictionary<string, INewTemplateCollectionModel>((IEqualityComparer<string>)GuidComparer);

	private readonly IExtensionsManager _extensionsManager;

	private readonly INewTemplateCategoryModel _marketplaceTemplatesCategoryModel;

	private static readonly GuidStringComparer GuidComparer = new GuidStringComparer();

	public NewTemplateStorage(NewTemplateCategoryFactory templateCategoryFactory, ITemplateNotifier templateNotifier, NewTemplateCollectionFactory templateCollectionFactory, INewTemplateModelFactory templateFactory, ITemplateResourceImagesProvider imagesProvider, IPresetsStorage presetsStorage, ITemplateReporter templateReporter, IExtensionsManager extensionsManager)
	{
		_templateCategoryFactory = templateCategoryFactory;
		_templateCollectionFactory = templateCollectionFactory;
		// Delete events from the notifier keep the dictionaries in step with removed templates and
		// collections.
		templateNotifier.TemplateDeleted += OnTemplateDeleted;
		templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;
		_templateFactory = templateFactory;
		_imagesProvider = imagesProvider;
		_presetsStorage = presetsStorage;
		_templateReporter = templateReporter;
		// One empty config is shared by the three standalone categories, each built with a null
		// image and order -1.
		CategoriesConfig.CategoryConfig config = new CategoriesConfig.CategoryConfig(string.Empty, Enumerable.Empty<string>());
		_purchasedTemplatesCategoryModel = _templateCategoryFactory.CreateCategory(null, config, -1);
		_marketplaceTemplatesCategoryModel = _templateCategoryFactory.CreateCategory(null, config, -1);
		_xMembershipTemplatesCategoryModel = _templateCategoryFactory.CreateCategory(null, config, -1);
		_extensionsManager = extensionsManager;
	}

	/// <summary>
	/// Non-guid identifiers return null without loading an image. For a guid, the image is fetched
	/// even when the category already exists. GetOrAdd keeps one instance if threads race, and the
	/// given collections are added to whichever instance is stored, new or existing.
	/// </summary>
	public async Task<INewTemplateCategoryModel?> CreateCategoryAsync(IEnumerable<INewTemplateCollectionModel> templateGroupModels, CategoriesConfig.ICategoryConfig config, int order)
	{
		INewTemplateCategoryModel categoryModel = null;
		string identifier = config.Identifier;
		if (identifier.IsGuid())
		{
			LazyImageControl image = await _imagesProvider.GetCategoryImageAsync(config.Identifier).FreeContext();
			categoryModel = _allCategories.GetOrAdd(identifier, (string k) => _templateCategoryFactory.CreateCategory(image, config, order));
			categoryModel.AddChildren(templateGroupModels);
		}
		return categoryModel;
	}

	/// <summary>
	/// Creates or fetches a category without adding any collections.
	/// </summary>
	public Task<INewTemplateCategoryModel?> CreateCategoryAsync(CategoriesConfig.CategoryConfig config, int order)
	{
		return CreateCategoryAsync(Enumerable.Empty<INewTemplateCollectionModel>(), config, order);
	}

	public INewTemplateCollectionModel? CreateCollection(List<INewTemplateModel> templates, IDirectoryInfo directory, ICollectionConfig config, LazyImageControl bigImage, LazyImageControl smallImage, int order)
	{
		string text = config.Identifier;
		if (text.IsGuid())
		{
			bool needToReportItemChanged = false;
			// For example, if guid G is stored from folder A and is not Purchased, a call with
			// folder B drops A's entry, builds B's and reports it. A second call with B returns
			// the stored entry unchanged. Purchased entries are never replaced this way.
			if (_allCollections.TryGetValue(text, out var value) && !value.GetIsSameDirectory(directory) && !value.GetIs(TemplateType.Purchased))
			{
				_allCollections.Remove(text, out var _);
				needToReportItemChanged = true;
			}
			INewTemplateCollectionModel index = _allCollections.GetOrAdd(text, (string k) => _templateCollectionFactory.CreateCollection(templates, directory, config, bigImage, smallImage, _presetsStorage, _templateReporter));
			if (needToReportItemChanged)
			{
				_templateReporter.RaiseTemplateCollectionsItemChanged(index);
			}
			return index;
		}
		return null;
	}

	public INewTemplateModel? CreateTemplate(string name, string uuid, LazyImageControl image, IDirectoryInfo directoryInfo, int order)
	{
		bool needToReportFavoriteChanged = false;
		// Here directories are compared by reference, so another IDirectoryInfo instance for the
		// same path also counts as different. A change is reported only when the replaced template
		// was a favorite.
		if (_allTemplates.TryGetValue(uuid, out var value) && value.Directory != directoryInfo && !value.GetIs(TemplateType.Purchased))
		{
			_allTemplates.Remove(uuid, out var _);
			needToReportFavoriteChanged = value.IsFavorite;
		}
		INewTemplateModel index = _allTemplates.GetOrAdd(uuid, (string k) => _templateFactory.CreateTemplate(name, uuid, image, directoryInfo, order));
		if (needToReportFavoriteChanged)
		{
			_templateReporter.RaiseFavoriteTemplatesItemChanged(index);
		}
		return index;
	}

	/// <summary>
	/// Non-guid strings return null without a lookup.
	/// </summary>
	public INewTemplateModel? GetTemplateByGuid(string guid)
	{
		INewTemplateModel result = null;
		if (guid.IsGuid())
		{
			_allTemplates.TryGetValue(guid, out result);
		}
		return result;
	}

	public bool TryGetCategory(string guid, out INewTemplateCategoryModel? categoryModel)
	{
		categoryModel = null;
		if (guid.IsGuid())
		{
			return _allCategories.TryGetValue(guid, out categoryModel);
		}
		return false;
	}

	public bool TryGetCollection(string guid, out INewTemplateCollectionModel? collection)
	{
		collection = null;
		if (guid.IsGuid())
		{
			return _allCollections.TryGetValue(guid, out collection);
		}
		return false;
	}

	/// <summary>
	/// Values is copied when the method is called; the sort runs only when the result is
	/// enumerated, and it runs again on each enumeration.
	/// </summary>
	public IEnumerable<INewTemplateModel> GetAllTemplates()
	{
		return _allTemplates.Values.OrderBy((INewTemplateModel x) => x, _comparer);
	}

	public IEnumerable<INewTemplateCollectionModel> GetAllCollections()
	{
		return _allCollections.Values.OrderBy((INewTemplateCollectionModel x) => x, _comparer);
	}

	public IEnumerable<INewTemplateCategoryModel> GetAllCategories()
	{
		return _allCategories.Values.OrderBy((INewTemplateCategoryModel x) => x, _comparer);
	}

	public INewTemplateCategoryModel GetPurchasedCategory()
	{
		return _purchasedTemplatesCategoryModel;
	}

	public INewTemplateCategoryModel GetXMembershipCategory()
	{
		return _xMembershipTemplatesCategoryModel;
	}

	public INewTemplateCategoryModel GetMarketplaceCategory()
	{
		return _marketplaceTemplatesCategoryModel;
	}

	/// <summary>
	/// Drops the collection and each of its child templates from the maps and clears its favorite
	/// flag. It then starts the installed-asset removal for the parent guid and detaches the
	/// collection from the purchased and XMembership categories where present.
	/// </summary>
	public void RemoveCollection(INewTemplateCollectionModel collectionModel)
	{
		_allCollections.TryRemove(collectionModel.Guid, out var _);
		collectionModel.SetFavorite(false);
		foreach (INewTemplateModel child in collectionModel.Children)
		{
			_allTemplates.TryRemove(child.Guid, out var _);
		}
		// Started without awaiting, so RemoveCollection returns before the asset removal
		// completes.
		_ = _extensionsManager.RemoveInstalledAssetAsync(collectionModel.GetParentGuid());
		if (_purchasedTemplatesCategoryModel.Children.Contains(collectionModel))
		{
			_purchasedTemplatesCategoryModel.RemoveChild(collectionModel);
		}
		if (_xMembershipTemplatesCategoryModel.Children.Contains(collectionModel))
		{
			_xMembershipTemplatesCategoryModel.RemoveChild(collectionModel);
		}
	}

	private void OnTemplateDeleted(INewTemplateModel templateModel)
	{
		_allTemplates.TryRemove(templateModel.Guid, out var _);
		DeleteTemplateFromCollection(templateModel);
	}

	/// <summary>
	/// The owning collection is not looked up, so RemoveChild is called on every stored collection.
	/// </summary>
	private void DeleteTemplateFromCollection(INewTemplateModel templateModel)
	{
		foreach (INewTemplateCollectionModel value in _allCollections.Values)
		{
			value.RemoveChild(templateModel);
		}
	}

	/// <summary>
	/// Collection deletion goes through RemoveCollection, so the collection's templates also leave
	/// the template map.
	/// </summary>
	private void OnTemplateCollectionDeleted(INewTemplateCollectionModel collectionModel)
	{
		RemoveCollection(collectionModel);
	}
}
