/*
 * Loads templates from several on-disk folders into the shared template storage, then answers
 * queries, creation requests and deletion notices against that storage. InitAsync copies shipped
 * defaults when no categories file exists and makes sure the folders exist. It starts the user,
 * purchased, legacy and default-category loads before awaiting any of them. It then attaches
 * purchased collections, and the marketplace collections that aren't purchased, to their
 * categories, and finally starts a watcher on the user folder. The query methods filter the
 * storage at call time by favorite flag or template type. X-membership collections load separately
 * through ReloadXMembershipAsync, and new user templates go through the saver, which raises
 * UserTemplateCreated on success.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Interfaces;
using Luminar5.Core.Comparers;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Serializing;
using Luminar5.Core.Templates.Storages;
using IDirectoryInfo = System.IO.Abstractions.IDirectoryInfo;

namespace Luminar5.Core.Templates.UserTemplates;

internal class TemplatesProvider : ITemplatesProvider, ITemplatesCreator
{
    private readonly ITemplateSaver _templateSaver;
    private readonly ITemplatesDeserializer _templatesDeserializer;
    private readonly IFileSystem _fileSystemApi;
    private readonly INewTemplateStorage _templateStorage;
    private readonly string _userTemplatesFolderPath;
    private readonly ITemplateReporter _templateReporter;
    private readonly string _legacyTemplatesFolderPath;
    /// <summary>
    /// Built in the constructor as "*" followed by the configured template extension. It is matched
    /// against directory names, not files.
    /// </summary>
    private readonly string _templatePattern;

    private readonly IPerformanceLogger _logger;

    /// <summary>
    /// Assigned in InitAsync and null until then.
    /// </summary>
    private IDirectoryInfo _templatesFolder;

    private readonly string _defaultTemplateCollectionsFolderPath;
    private readonly string _marketplaceTemplateFolderPath;
    private readonly string _purchasedTemplatesFolderPath;
    private readonly string _xMembershipTemplatesFolderPath;
    private readonly string _defaultCategoriesConfigFilePath;
    private readonly string _defaultTemplatesFolderPath;
    private readonly IExtensionsManager _extensionsManager;
    /// <summary>
    /// Assigned in InitAsync from the default categories path, even when no file exists there.
    /// </summary>
    private IFileInfo _categoriesConfigFile;
    /// <summary>
    /// Holds the user-templates watcher, which is created as the last step of InitAsync.
    /// </summary>
    private FileSystemWatcher _userTemplatesWatcher;

    public string TemplateCollectionsFolderPath => _defaultTemplateCollectionsFolderPath;

    /// <summary>
    /// Only captures dependencies and resolves paths and the search pattern; no folder is created
    /// or read until InitAsync runs.
    /// </summary>
    public TemplatesProvider(
        ITemplateSaver templateSaver,
        ITemplatesDeserializer templatesDeserializer,
        IFileSystem fileSystemApi,
        IPathsProvider pathsProvider,
        IAppSettings appSettings,
        INewTemplateStorage templateStorage,
        ITemplateReporter templateReporter,
        IExtensionsManager extensionsManager)
    {
        _templateSaver = templateSaver;
        _templatesDeserializer = templatesDeserializer;
        _fileSystemApi = fileSystemApi;
        _templateStorage = templateStorage;
        _extensionsManager = extensionsManager;

        _defaultTemplateCollectionsFolderPath = pathsProvider.GetTemplatesCollectionsFolderPath();
        _marketplaceTemplateFolderPath = pathsProvider.GetTemplatesMarketplaceFolderPath();
        _purchasedTemplatesFolderPath = pathsProvider.GetPurchasedTemplatesFolderPath();
        _xMembershipTemplatesFolderPath = pathsProvider.GetXMembershipTemplatesFolderPath();
        _legacyTemplatesFolderPath = pathsProvider.GetLegacyTemplatesFolderPath();
        _defaultCategoriesConfigFilePath = pathsProvider.GetDefaultCategoriesConfigFilePath();
        _defaultTemplatesFolderPath = pathsProvider.GetDefaultTemplatesFolderPath();
        _templatePattern = $"*{appSettings.TemplateExtension}";
        _userTemplatesFolderPath = pathsProvider.GetUserTemplatesFolderPath();

        _templateReporter = templateReporter;

        _logger = LoggersFactory.CreatePerformanceLogger();
    }

    /// <summary>
    /// Order matters here. Shipped defaults are copied before the default categories are read, and
    /// every folder is created before it is enumerated. Purchased collections are loaded before
    /// marketplace ones so they can be excluded, and the watcher starts only after loading.
    /// </summary>
    public async Task InitAsync()
    {
        // The using scope ends only when the method completes, after every await, so whatever the
        // logger records for this message spans the whole load.
        using var load = _logger.WithMessage("User presets loading");

        // The built-in templates ship beside the program (Data\Templates\Default); they are put in
        // the default templates folder, where they are read from, while it has no categories file.
        var shippedTemplatesFolderPath = Path.Combine(AppContext.BaseDirectory, "Data", "Templates", "Default");
        // If the shipped folder is absent, nothing is copied, and default categories are read from
        // whatever already sits at the default path.
        if (!_fileSystemApi.File.Exists(_defaultCategoriesConfigFilePath) && _fileSystemApi.Directory.Exists(shippedTemplatesFolderPath))
        {
            FileSystemHelper.DirectoryCopy(shippedTemplatesFolderPath, _defaultTemplatesFolderPath, true, null, null, true);
        }

        // CreateDirectory returns the existing directory when it is already there, so these calls
        // both ensure each folder and give a handle for enumeration.
        _templatesFolder = _fileSystemApi.Directory.CreateDirectory(_userTemplatesFolderPath);
        // FileInfo.New doesn't need the file to exist, so the categories file may still be missing
        // here.
        _categoriesConfigFile = _fileSystemApi.FileInfo.New(_defaultCategoriesConfigFilePath);
        var legacyTemplate = _fileSystemApi.Directory.CreateDirectory(_legacyTemplatesFolderPath);
        var purchasedTemplatesFolder = _fileSystemApi.Directory.CreateDirectory(_purchasedTemplatesFolderPath);

        // All four loads below are created before any is awaited. User templates are the top-level
        // directories matching the template pattern, each deserialized as one template.
        var userTemplatesTask = _templatesFolder.EnumerateDirectories(_templatePattern)
            .ToAsyncEnumerable(dir => _templatesDeserializer.GetUserTemplateAsync(dir)).ToArrayAsync();

        // Purchased content sits two levels deep: each top-level folder groups subfolders, and
        // each subfolder is deserialized as one collection.
        var purchasedTemplatesTask = purchasedTemplatesFolder.EnumerateDirectories()
            .SelectMany(collectionDir => collectionDir.EnumerateDirectories())
            .ToAsyncEnumerable(dir => _templatesDeserializer.GetTemplateCollectionAsync(dir)).ToArrayAsync();

        // Legacy templates are matched at any depth below the legacy folder, not only at the top
        // level.
        var legacyTemplatesTask = legacyTemplate
            .EnumerateDirectories(_templatePattern, SearchOption.AllDirectories)
            .ToAsyncEnumerable(dir => _templatesDeserializer.GetLegacyTemplateAsync(dir)).ToArrayAsync();

        // Default categories come from the collections folder plus the categories config file, not
        // from enumerating directories here.
        var defaultTemplatesTask = _templatesDeserializer.CreateCategoriesAsync(
            _defaultTemplateCollectionsFolderPath,
            _categoriesConfigFile)
            .ToArrayAsync();

        // The legacy, user and default results are awaited only for completion; their arrays are
        // not used in this method.
        await legacyTemplatesTask.FreeContext();

        await userTemplatesTask.FreeContext();

        await defaultTemplatesTask.FreeContext();

        // Only the purchased result is kept, because it feeds both the purchased category and the
        // marketplace exclusion.
        var purchasedTemplates = await purchasedTemplatesTask.FreeContext();
        GetPurchasedCategory().AddChildren(purchasedTemplates);

        await FillMarketplaceTemplates(purchasedTemplates).FreeContext();

        // Started last, so deletions are reported only once templates are loaded and can be found
        // by guid.
        InitFileWatcherForUserTemplates();

    }

    /// <summary>
    /// Raised only by CreateNewTemplateAsync, and only when the saver returns a template.
    /// </summary>
    public event Action<INewTemplateModel> UserTemplateCreated;

    public IEnumerable<INewTemplateCategoryModel> GetAllCategories()
    {
        return _templateStorage.GetAllCategories();
    }

    public IReadOnlyCollection<INewTemplateModel> GetFavoriteTemplates()
    {
        // Each getter like this queries storage at call time and copies matches into a new array,
        // so the result won't gain or lose items if storage changes later.
        return _templateStorage.GetAllTemplates().Where(x => x.IsFavorite).ToArray();
    }

    public IReadOnlyCollection<INewTemplateModel> GetUserTemplates()
    {
        return _templateStorage.GetAllTemplates().Where(x => x.GetIs(TemplateType.User)).ToArray();
    }

    public IReadOnlyCollection<INewTemplateModel> GetLegacyTemplates()
    {
        return _templateStorage.GetAllTemplates().Where(x => x.GetIs(TemplateType.Legacy)).ToArray();
    }

    public IReadOnlyCollection<INewTemplateCollectionModel> GetFavoriteTemplateCollections()
    {
        return _templateStorage.GetAllCollections().Where(x => x.IsFavorite).ToArray();
    }

    public bool GetIsAnyFavoriteTemplates()
    {
        // Collections are scanned only when no template is a favorite.
        return _templateStorage.GetAllTemplates().Any(x => x.IsFavorite) ||
               _templateStorage.GetAllCollections().Any(x => x.IsFavorite);
    }

    public bool GetIsAnyXMembershipTemplates()
    {
        return _templateStorage.GetAllTemplates().Any(x => x.GetIs(TemplateType.XMembership));
    }

    public bool GetIsAnyUserTemplates()
    {
        return _templateStorage.GetAllTemplates().Any(x => x.GetIs(TemplateType.User));
    }

    public bool GetIsAnyLegacyTemplates()
    {
        return _templateStorage.GetAllTemplates().Any(x => x.GetIs(TemplateType.Legacy));
    }

    public INewTemplateModel GetTemplateByGuid(string guid)
    {
        return _templateStorage.GetTemplateByGuid(guid);
    }

    public INewTemplateCollectionModel GetCollectionByGuid(string guid)
    {
        // The boolean from TryGetCollection is discarded, so for an unknown guid the caller gets
        // the out value as the storage leaves it.
        _templateStorage.TryGetCollection(guid, out var collection);
        return collection;
    }

    public INewTemplateCollectionModel GetCollectionByTemplate(INewTemplateModel model)
    {
        // Scans every collection and returns the first whose Children contain the model, or null
        // when none does.
        return _templateStorage.GetAllCollections().FirstOrDefault(x => x.Children.Contains(model));
    }

    public IEnumerable<INewTemplateCollectionModel> GetPurchasedCollections()
    {
        return _templateStorage.GetAllCollections().Where(x =>
            x.Children.Any(y => y.GetIs(TemplateType.Purchased))).ToArray();
    }

    public IEnumerable<INewTemplateCollectionModel> GetXMembershipCollections()
    {
        return _templateStorage.GetAllCollections().Where(x =>
            x.Children.Any(y => y.GetIs(TemplateType.XMembership))).ToArray();
    }

    public IEnumerable<INewTemplateCollectionModel> GetRecentCollections()
    {
        // Matches exactly the collections that either getter above would return, in a single pass
        // over storage.
        return _templateStorage.GetAllCollections().Where(x =>
            x.Children.Any(y => y.GetIs(TemplateType.Purchased) || y.GetIs(TemplateType.XMembership))).ToArray();
    }

    public INewTemplateCategoryModel GetXMembershipCategory()
    {
        return _templateStorage.GetXMembershipCategory();
    }

    public INewTemplateCategoryModel GetPurchasedCategory()
    {
        return _templateStorage.GetPurchasedCategory();
    }

    public INewTemplateCategoryModel GetMarketplaceCategory()
    {
        return _templateStorage.GetMarketplaceCategory();
    }


    public async Task<INewTemplateModel> CreateNewTemplateAsync(string name, LazyImageControl lazyImage)
    {
        var template = await _templateSaver.SaveNewUserTemplateAsync(name, lazyImage).FreeContext();
        // The saver may return null; then no event is raised and null goes back to the caller.
        if (template != null)
            UserTemplateCreated?.Invoke(template);
        return template;
    }

    public void CreateTemplate(string name)
    {
        // Synchronous save that raises no event and returns no model, unlike
        // CreateNewTemplateAsync.
        _templateSaver.SaveUserTemplate(name);
    }

    /// <summary>
    /// Not called by InitAsync: X-membership collections reach their category only through this
    /// method, and each call loads whatever qualifying folders exist at that moment.
    /// </summary>
    public async Task ReloadXMembershipAsync()
    {
        var xMembershipTemplates = await GetMembershipTemplates().FreeContext();

        GetXMembershipCategory().AddChildren(xMembershipTemplates);
    }

    public async Task<INewTemplateModel> CreateUserTemplateModel(IDirectoryInfo directoryInfo)
    {
        return await _templatesDeserializer.GetUserTemplateAsync(directoryInfo);
    }

    public async Task<INewTemplateModel> CreateTemplateModelFromDataAsync(string presetData, string saveDirectoryPath)
    {
        return await _templatesDeserializer.CreatePresetFromDataAsync(presetData, saveDirectoryPath);
    }

    private async Task FillMarketplaceTemplates(IEnumerable<INewTemplateCollectionModel> purchasedTemplates)
    {
        // The folder is created if absent, so an empty marketplace yields no collections rather
        // than an error.
        var marketplaceTemplateFolder = _fileSystemApi.Directory.CreateDirectory(_marketplaceTemplateFolderPath);

        var marketplaceTemplates = await marketplaceTemplateFolder.EnumerateDirectories()
            .SelectMany(collectionDir => collectionDir.EnumerateDirectories())
            .ToAsyncEnumerable(dir => _templatesDeserializer.GetTemplateCollectionAsync(dir)).ToArrayAsync().FreeContext();

        // Except yields distinct elements under the same comparer, so duplicate marketplace
        // collections collapse too. For example, marketplace A, B, B with purchased B gives just
        // A.
        GetMarketplaceCategory().AddChildren(marketplaceTemplates.Except(purchasedTemplates, new TemplateCollectionComparer()));
    }

    private void InitFileWatcherForUserTemplates()
    {
        // Watches only the top level of the user folder and handles only deletions, using
        // System.IO directly instead of the injected file system.
        var dirWatcher = new FileSystemWatcher(_userTemplatesFolderPath) { EnableRaisingEvents = true };
        dirWatcher.Deleted += OnDeleted;
        _userTemplatesWatcher = dirWatcher;
    }

    private void OnDeleted(object sender, FileSystemEventArgs e)
    {
        // Runs on a watcher thread. The deleted entry's name without its extension is taken as the
        // guid, so "abc.ext" is looked up as "abc".
        var guid = Path.GetFileNameWithoutExtension(e?.Name);

        if (string.IsNullOrEmpty(guid))
            return;

        var model = GetTemplateByGuid(guid);

        // Names matching no stored template are ignored.
        if (model != null)
            _templateReporter.RaiseDeleted(model);
    }

    private ValueTask<INewTemplateCollectionModel[]> GetMembershipTemplates()
    { 
        // An X-membership folder is loaded only when its name is a guid that appears among these
        // installed asset values.
        var assetsInstalled = _extensionsManager.AssetsInstalledList.OrEmptyIfNull().Select(x => x.Value).ToList();
        
        // Same two-level layout as purchased content: the subfolders of each qualifying folder are
        // deserialized as collections, and the root folder is created if missing.
        var xMembershipTemplates = _fileSystemApi.Directory.CreateDirectory(_xMembershipTemplatesFolderPath)
            .EnumerateDirectories()
            .Where(x => x.Name.IsGuid() && assetsInstalled.Contains(x.Name))
            .SelectMany(collectionDir => collectionDir.EnumerateDirectories())
            .ToAsyncEnumerable(dir => _templatesDeserializer.GetTemplateCollectionAsync(dir)).ToArrayAsync();
        // Returned unawaited; the caller awaits the pending load.
        return xMembershipTemplates;
    }
}
