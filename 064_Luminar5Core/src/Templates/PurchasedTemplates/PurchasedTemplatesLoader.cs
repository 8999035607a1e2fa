/*
 * Imports a purchased template archive. A zip, picked in a dialog or passed as a path, is
 * extracted to a temporary directory. Guid-named collection folders under its PurchasedCollection
 * root that add at least one new template are moved into the purchased templates folder. The
 * archive's config then selects the category: an existing one gets its config updated, otherwise a
 * new one is written to configs with its image resources and created in storage. Each moved folder
 * is then deserialized into a collection model and appended to that category, and every failed
 * step logs a warning and returns without throwing.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Core.Containers.Interfaces;
using Common.Files.FileSystem;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.Common.Models;
using Luminar5.Core.Common.Models.Configs.JsonModels;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.PurchasedTemplates.ConfigDeserializing;
using Luminar5.Core.Templates.Storages;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Luminar5.Core.Templates.PurchasedTemplates
{
    internal class PurchasedTemplatesLoader : IPurchasedTemplatesLoader
    {
        /// <summary>
        /// Folder that must sit at the top level of the extracted archive; without it the import
        /// stops.
        /// </summary>
        private const string ZipRootDirectoryName = @"PurchasedCollection";

        private readonly ITemplateDialog _templateDialog;
        private readonly ITemplateStorage _templateStorage;
        private readonly IArchiver _archiver;
        private readonly ITemplatesDeserializer _templatesDeserializer;
        private readonly IDirectoryInfo _purchasedTemplatesDir;
        private readonly ConfigsUpdater _configsUpdater;
        private readonly string _templateSearchPattern;

        public event Action<IReadOnlyCollection<ITemplateCollectionModel>> PurchasedCategoryLoaded;


        public PurchasedTemplatesLoader(ITemplateDialog templateDialog, ITemplatesDeserializer templatesDeserializer, ITemplateStorage templateStorage, IPathsProvider pathsProvider, IFileSystem fileSystem, IArchiver archiver, IAppSettings appSettings)
        {
            _templateDialog = templateDialog;
            _templatesDeserializer = templatesDeserializer;
            _templateStorage = templateStorage;
            _archiver = archiver;
            // Matches directories whose names end in the template extension; the extension is
            // appended as-is after the wildcard.
            _templateSearchPattern = "*" + appSettings.TemplateExtension;
            // Creating the folder up front guarantees a move target exists; the call also succeeds
            // when the folder is already there.
            _purchasedTemplatesDir = fileSystem.Directory.CreateDirectory(pathsProvider.GetPurchasedTemplatesFolderPath());
            _configsUpdater = new ConfigsUpdater(fileSystem, pathsProvider, _purchasedTemplatesDir);
        }
        public async Task LoadPurchasedTemplateCollectionAsync()
        {
            // A false result (dialog dismissed) skips the import entirely.
            if (_templateDialog.LoadTemplateCollectionDialog(out string path))
            {
                await LoadPurchasedTemplateCollectionAsync(path).FreeContext();
            }
        }

        public async Task LoadPurchasedTemplateCollectionAsync(string templateCollectionPath)
        {
            await LoadPurchasedTemplatesAsync(templateCollectionPath).FreeContext();
        }
        private async Task LoadPurchasedTemplatesAsync(string zipFilePath)
        {
            // Disposing removes the temporary extraction, but the accepted collection folders have
            // already been moved out by GetCollectionDirectories, so they survive it.
            using (var disposableDirectory = _archiver.ExtractToTempDirectory(zipFilePath))
            {
                var rootDir = disposableDirectory.DirectoryInfo.GetChildDir(ZipRootDirectoryName);
                if (rootDir is null || !rootDir.Exists)
                {
                    Log.Warning($"LoadPurchasedTemplates. Could not extract {zipFilePath} to temp folder");
                    return;
                }

                // The moves happen here, before the config is checked, so an early return below
                // leaves the moved folders in the purchased templates folder.
                var collectionDirs = GetCollectionDirectories(rootDir);
                if (!collectionDirs.HasItems())
                {
                    Log.Warning($"LoadPurchasedTemplates. Template collection not exist in {rootDir.FullName} or exist in Luminar");
                    return;
                }

                var purchasedConfig = await _configsUpdater.GetPurchasedConfig(rootDir).FreeContext();
                if (purchasedConfig is null)
                {
                    Log.Warning($"LoadPurchasedTemplates. Collection config not valid or not exist in {rootDir.FullName}");
                    return;
                }

                var identifier = purchasedConfig.Identifier;

                // If the category exists, only its config is updated with the new collection
                // names; a null result here, whether not found or failed update, falls through to
                // creating a new category.
                var category = await GetExistingCategoryAsync(identifier, collectionDirs).FreeContext();
                if (category is null)
                {
                    category = await CreateNewCategoryAsync(purchasedConfig, rootDir, collectionDirs).FreeContext();
                }

                // Reached when creating the category also failed, either in config writing or in
                // image resource copying.
                if (category is null)
                {
                    Log.Warning($"LoadPurchasedTemplates. Could not create category or find category from {rootDir.FullName}");
                    return;
                }

                // Numbering continues after the existing children: a category with 3 children and
                // 2 new folders gives orders 3 and 4. All collections are materialized before any
                // is added.
                var collections = await GetCollectionsAsync(collectionDirs, category.Children.Count).ToArrayAsync().FreeContext();
                category.AddChildren(collections);
            }
        }

        private async Task<ITemplateCategoryModel> CreateNewCategoryAsync(PurchasedConfig customConfig, IDirectoryInfo directoryInfo, IReadOnlyCollection<IDirectoryInfo> collections)
        {
            // The collection names recorded in the category config are the moved folder names,
            // which are guids.
            var customCategoryConfig = new CategoryConfig(customConfig.Identifier, collections.Select(x => x.Name))
            {
                Name = customConfig.Name,
                Description = customConfig.Description,
                Version = customConfig.Version
            };

            // Config is written before images, so an image failure returns null with the config
            // entry already saved.
            if (!await _configsUpdater.AddOrUpdateCategoryAsync(customCategoryConfig).FreeContext())
            {
                return null;
            }

            if (!_configsUpdater.AddNewImageResources(directoryInfo, customConfig.Identifier))
            {
                return null;
            }

            // The new category goes after all current ones: with 5 categories its order is 5.
            var categoryOrder = _templateStorage.GetAllCategories().Count();
            return await _templateStorage.CreateCategoryAsync(customCategoryConfig, categoryOrder).FreeContext();
        }
        private async IAsyncEnumerable<ITemplateCollectionModel> GetCollectionsAsync(IEnumerable<IDirectoryInfo> directories, int startOrder)
        {
            // A null sequence yields no collections; startOrder is post-incremented, so the first
            // folder gets the passed value.
            foreach (var directoryInfo in directories.OrEmptyIfNull())
            {
                yield return await _templatesDeserializer.GetTemplateCollectionAsync(directoryInfo, startOrder++).FreeContext();
            }
        }

        /// <summary>
        /// Filters run lazily in order per folder: guid name, then CanAddCollection, then the move,
        /// then dropping null or missing results. ToArray forces all moves to happen at once.
        /// </summary>
        private IReadOnlyCollection<IDirectoryInfo> GetCollectionDirectories(IDirectoryInfo directory)
        {
            if (directory is null)
            {
                return null;
            }

            return directory.EnumerateDirectories()
                .Where(x => x.Name.IsGuid())
                .Where(CanAddCollection)
                .Select(x => x.MoveTo(_purchasedTemplatesDir))
                .WhereNotNull()
                .Where(x => x.Exists)
                .ToArray();
        }

        private async Task<ITemplateCategoryModel> GetExistingCategoryAsync(string guid, IReadOnlyCollection<IDirectoryInfo> directoryInfos)
        {
            if (_templateStorage.TryGetCategory(guid, out var category))
            {
                var categoryConfig = new CategoryConfig(guid, directoryInfos.Select(x => x.Name));
                if (!await _configsUpdater.AddOrUpdateCategoryAsync(categoryConfig).FreeContext())
                {
                    return null;
                }
            }
            return category;
        }

        /// <summary>
        /// A collection is accepted only when its guid is unknown to storage and it holds at least
        /// one top-level template directory whose guid name is not yet stored; one new template
        /// among several known ones is enough.
        /// </summary>
        private bool CanAddCollection(IDirectoryInfo directoryInfo)
        {
            if (_templateStorage.TryGetCollection(directoryInfo.Name, out _))
            {
                Log.Info($"LoadPurchasedTemplates. Collection {directoryInfo.Name} already exist in Luminar storage");
                return false;
            }

            // The extension is stripped so the directory name can be checked as a guid, and
            // non-guid names are ignored.
            var templateDirectories = directoryInfo.EnumerateDirectories(_templateSearchPattern, SearchOption.TopDirectoryOnly)
                .Select(x => Path.GetFileNameWithoutExtension(x.Name))
                .Where(x => x.IsGuid())
                .Where(x => !IsTemplateExistInStorage(x))
                .ToArray();

            return templateDirectories.HasItems();
        }

        /// <summary>
        /// Returns true, logging the duplicate, when storage already has a template with this guid.
        /// </summary>
        private bool IsTemplateExistInStorage(string guid)
        {
            if (_templateStorage.GetTemplateByGuid(guid) != null)
            {
                Log.Info($"LoadPurchasedTemplates. Template {guid} already exist in Luminar storage");
                return true;
            }
            return false;
        }
    }
}
