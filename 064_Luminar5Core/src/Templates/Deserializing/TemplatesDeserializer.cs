/*
 * Builds template categories, collections and single templates from folders on disk, guided by
 * config files. A categories config lists categories, and each category names collection
 * subfolders. Each collection folder holds a collection config and template subfolders whose names
 * end in the template extension. Each template folder holds a preset file, or a folder containing
 * one, whose JSON gives the name and uuid. Loading runs top-down, categories to collections to
 * templates, with every model built by the injected storage, while list positions become order
 * values and int.MaxValue stands for unlisted items.
 */
using System.IO.Abstractions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Images;
using Common.Infrastructure.Logics.Loggers;
using Common.Files.FileSystem;
using Newtonsoft.Json;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;
using Luminar5.Core.Templates.Deserializing.Configs;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Serializing;
using Luminar5.Core.Templates.Storages;
using Luminar5.Core.Templates.Categories;
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.Core.Templates.Deserializing
{
    public partial class TemplatesDeserializer : ITemplatesDeserializer
    {
        private readonly IFileSystem _fileSystemApi;
        private readonly ITemplateConfigDeserializer _configDeserializer;
        private readonly ITemplateResourceImagesProvider _imagesProvider;
        private readonly INewTemplateStorage _templateStorage;
        /// <summary>
        /// Both patterns are an extension behind a leading "*", used as search patterns;
        /// CreatePresetFromDataAsync splits the template pattern on "*" to get the bare extension
        /// back.
        /// </summary>
        private readonly string _templatePattern;
        private readonly string _presetPattern;
        /// <summary>
        /// File or folder name looked for inside each template directory.
        /// </summary>
        private readonly string _presetName;
        /// <summary>
        /// Sorts each collection's templates once they are loaded.
        /// </summary>
        private readonly SortedItemComparer _comparer;

        public TemplatesDeserializer(
            IFileSystem fileSystemApi,
            IAppSettings appSettings,
            ITemplateConfigDeserializer configDeserializer,
            ITemplateResourceImagesProvider imagesProvider,
            INewTemplateStorage templateStorage)
        {
            _fileSystemApi = fileSystemApi;
            _configDeserializer = configDeserializer;
            _imagesProvider = imagesProvider;
            _templateStorage = templateStorage;
            var presetExtension = appSettings.PresetExtensionWithDot;
            _presetName = appSettings.DefaultPresetName;
            _presetPattern = "*" + presetExtension;
            _templatePattern = "*" + appSettings.TemplateExtension;
            _comparer = new SortedItemComparer();
        }

        public IAsyncEnumerable<INewTemplateCategoryModel> CreateCategoriesAsync(string folderPath, IFileInfo categoriesConfigFile)
        {
            // A missing folder gives an empty sequence rather than an exception.
            if (!_fileSystemApi.Directory.Exists(folderPath))
            {
                return AsyncEnumerable.Empty<INewTemplateCategoryModel>();
            }

            // The folder exists at this point, so CreateDirectory only returns its info.
            var directory = _fileSystemApi.Directory.CreateDirectory(folderPath);
            return CreateCategoriesAsync(directory, categoriesConfigFile);
        }

        public async IAsyncEnumerable<INewTemplateCategoryModel> CreateCategoriesAsync(IDirectoryInfo directory, IFileInfo categoriesConfigFile)
        {
            // Either input missing ends the sequence empty without reading the config.
            if (directory is null || !directory.Exists || categoriesConfigFile is null || !categoriesConfigFile.Exists)
            {
                yield break;
            }

            var config = await _configDeserializer.GetCategoriesConfig(categoriesConfigFile).FreeContext();

            // Each category config is paired with its index in the config list, which becomes the
            // category's order. Results are awaited in list order, so output keeps config order,
            // and categories the storage rejects are skipped.
            await foreach (var task in config.CategoriesCollection
                            .Select((categoryConfig, i) => GetCategoryAsync(categoryConfig, directory, i))
                            .WhereNotNull()
                            .ToAsyncEnumerable())
            {
                var category = await task.FreeContext();

                if (category == null)
                {
                    continue;
                }

                yield return category;
            }
        }

        /// <summary>
        /// The category of the config with the collections it lists that stand in the folder, each
        /// placed by its position in the list; null when the storage takes no category for it.
        /// </summary>
        private async Task<INewTemplateCategoryModel?> GetCategoryAsync(ICategoryConfig categoryConfig, IDirectoryInfo directory, int order)
        {
            // Indices come from the full name list before missing folders are dropped, so gaps
            // stay: for names A, B, C with B absent, A gets order 0 and C gets order 2. A null
            // name list counts as empty, and collections that fail to load are dropped too.
            var collections = await categoryConfig.Collections.OrEmptyIfNull()
                .Select((name, i) => (Directory: directory.GetChildDir(name), Order: i))
                .Where(x => x.Directory != null)
                .ToAsyncEnumerable(x => GetTemplateCollectionAsync(x.Directory, x.Order))
                .Where(x => x != null)
                .ToListAsync().FreeContext();

            return await _templateStorage.CreateCategoryAsync(collections, categoryConfig, order).FreeContext();
        }

        /// <summary>
        /// Both entry points pass no order lookup, so the template gets order int.MaxValue.
        /// </summary>
        public ValueTask<INewTemplateModel> GetUserTemplateAsync(IDirectoryInfo directoryInfo) => GetTemplateAsync(directoryInfo, null);
        public ValueTask<INewTemplateModel> GetLegacyTemplateAsync(IDirectoryInfo directoryInfo) => GetTemplateAsync(directoryInfo, null!);

        public async ValueTask<INewTemplateCollectionModel?> GetTemplateCollectionAsync(IDirectoryInfo directoryInfo, int order = int.MaxValue)
        {
            var config = await _configDeserializer.GetCollectionConfigAsync(directoryInfo).FreeContext();

            // A collection needs a config with a non-empty name.
            if (config == null || string.IsNullOrEmpty(config.Name))
            {
                return null;
            }

            // Turns the config's template list into the table that GetOrder reads by template
            // directory name.
            var lookup = config.Templates.ToIndexedDictionary();
            // Only subfolders matching the template pattern are tried; those without a readable
            // preset are dropped, and the rest are sorted by the comparer.
            var templates = await directoryInfo.EnumerateDirectories(_templatePattern)
                                .ToAsyncEnumerable(dir => GetTemplateAsync(dir, lookup))
                                .Where(x => x != null)
                                .OrderBy(x => x, _comparer)
                                .ToListAsync().FreeContext();

            // An empty collection is kept only when its config marks it as a promo version.
            if (!templates.HasItems() && !config.IsPromoVersion)
            {
                return null;
            }

            var bigImage = await _imagesProvider.GetTemplateCollectionBigImageAsync(directoryInfo).FreeContext();
            var smallImage = await _imagesProvider.GetTemplateCollectionSmallImageAsync(directoryInfo).FreeContext();

            return _templateStorage.CreateCollection(templates, directoryInfo, config, bigImage, smallImage, order);
        }

        private async ValueTask<INewTemplateModel?> GetTemplateAsync(IDirectoryInfo directoryInfo, IDictionary<string, int>? parentOrder)
        {
            var path = directoryInfo.FullName;
            // When no preset is found this path is empty or null; the code then either sees no
            // file or throws into the catch, and both give null.
            var presetPath = PresetFilePath(path);

            try
            {
                var presetFile = _fileSystemApi.FileInfo.New(presetPath);

                if (!presetFile.Exists)
                    return null;

                var txt = await presetFile.ReadAllTextAsync().FreeContext();
                // Only the name and uuid from the preset JSON are used.
                var templateRoot = JsonConvert.DeserializeObject<TemplateRootConfig>(txt);
                var image = await _imagesProvider.GetTemplateImageAsync(directoryInfo).FreeContext();
                var order = GetOrder(parentOrder, directoryInfo.Name);

                return CreateTemplateModel(templateRoot.Name, templateRoot.Uuid, directoryInfo, image, order);
            }
            catch (Exception ex)
            {
                // Any failure while locating, reading or parsing the preset is logged as a warning
                // and drops only this template, so one bad folder does not stop a collection.
                Log.Warning($"Cannot get template from directory: {directoryInfo.FullName}.", ex);
                return null;
            }
        }


        public async ValueTask<INewTemplateModel?> CreatePresetFromDataAsync(string presetData, string saveDirectoryPath)
        {
            try
            {
                // The template pattern is "*" plus the extension, so the second piece is the
                // extension: a pattern "*.ext" splits into "" and ".ext".
                var split = _templatePattern.Split('*');
                var extension = split[1];
                // A fresh GUID name ending in the extension gives a new folder that the template
                // pattern matches when the collection is read again.
                var templateDirectoryName = Guid.NewGuid().ToString();
                templateDirectoryName += extension;
                var templateDirectory = _fileSystemApi.Directory.CreateDirectory(Path.Combine(saveDirectoryPath, templateDirectoryName));
                var presetPath = Path.Combine(templateDirectory.FullName, _presetName);
                // Writing under the default preset name lets PresetFilePath find the file
                // directly.
                _fileSystemApi.File.WriteAllText(presetPath, presetData);

                // Reading the template back builds the model from the saved file, with order
                // int.MaxValue.
                return await GetTemplateAsync(templateDirectory, null);
            }
            catch (Exception ex)
            {
                // Failures creating the folder or writing the file are logged and give null.
                Log.Warning($"Cannot create preset file at path: {saveDirectoryPath}.", ex);
                return null;
            }
        }

        private string PresetFilePath(string directoryPath)
        {
            var presetName = _presetName;
            var combinedPath = Path.Combine(directoryPath, presetName);
            return GetPresetFilePath(combinedPath);
        }

        private INewTemplateModel CreateTemplateModel(string name, string uuid, IDirectoryInfo directoryInfo, LazyImageControl image, int order)
        {
            return _templateStorage.CreateTemplate(name, uuid, image, directoryInfo, order);
        }

        private string GetPresetFilePath(string presetPath)
        {
            string path = string.Empty;

            // A file at the preset path is used as is. A folder there is searched through all its
            // subfolders for the first file with the preset extension, in enumeration order, and
            // yields null when none matches. Anything else yields an empty string.
            if (_fileSystemApi.File.Exists(presetPath))
            {
                path = presetPath;
            }
            else if (_fileSystemApi.Directory.Exists(presetPath))
            {
                var pn = _fileSystemApi.Directory.EnumerateFiles(presetPath, _presetPattern, SearchOption.AllDirectories);
                path = pn.FirstOrDefault();
            }

            return path;
        }

        private static int GetOrder(IDictionary<string, int>? parentOrder, string name)
        {
            // No lookup, or a name missing from it, gives int.MaxValue.
            return parentOrder != null && parentOrder.TryGetValue(name, out var i) ? i : int.MaxValue;
        }
    }
}
