/*
 * Fills in what TemplatesLoaderBase needs for purchased collections: the purchased category from
 * storage, each collection's config from ConfigsUpdater, and reporting of the loaded collections
 * through the reporter. The public methods only pick the archive path. The base class's
 * LoadTemplateCollectionAsync, which was given the archiver, does the loading.
 */
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Files.FileSystem;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.PurchasedTemplates.ConfigDeserializing;
using Luminar5.Core.Templates.Storages;

namespace Luminar5.Core.Templates.PurchasedTemplates
{
    /// <summary>
    /// Installs a purchased template collection from its archive into the purchased templates
    /// folder and adds it to the purchased category, as the membership loader does for its own.
    /// </summary>
    public class UserCollectionPurchasedTemplatesLoader : TemplatesLoaderBase, IPurchasedTemplatesLoader
    {
        private readonly INewTemplateStorage _templateStorage;
        private readonly ITemplateReporter _templateReporter;
        private readonly ITemplateDialog _templateDialog;
        private readonly ConfigsUpdater _configsUpdater;

        public UserCollectionPurchasedTemplatesLoader(
            ITemplatesDeserializer templatesDeserializer,
            INewTemplateStorage templateStorage,
            ITemplateReporter templateReporter,
            ITemplateDialog templateDialog,
            IPathsProvider pathsProvider,
            IFileSystem fileSystem, IArchiver archiver, IAppSettings appSettings)
            : base(templatesDeserializer, templateStorage, archiver, appSettings)
        {
            _templateStorage = templateStorage;
            _templateReporter = templateReporter;
            _templateDialog = templateDialog;
            // CreateDirectory also returns a folder that already exists, so construction makes
            // sure the purchased folder is on disk; it must be set before the next line, which
            // passes it to the updater.
            TemplatesDir = fileSystem.Directory.CreateDirectory(pathsProvider.GetPurchasedTemplatesFolderPath());
            _configsUpdater = new ConfigsUpdater(fileSystem, pathsProvider, TemplatesDir);
        }

        /// <summary>
        /// Asks for the archive first; nothing is loaded when the dialog is cancelled.
        /// </summary>
        public async Task LoadPurchasedTemplateCollectionAsync()
        {
            // The path is used only when the dialog returns true; a cancelled dialog ends the call
            // with nothing loaded.
            if (_templateDialog.LoadTemplateCollectionDialog(out string path))
            {
                await LoadPurchasedTemplateCollectionAsync(path).FreeContext();
            }
        }

        /// <summary>
        /// The entry point for a path that is already known, skipping the dialog.
        /// </summary>
        public async Task LoadPurchasedTemplateCollectionAsync(string templateCollectionPath)
        {
            await LoadTemplateCollectionAsync(templateCollectionPath).FreeContext();
        }

        protected override INewTemplateCategoryModel GetCategory()
        {
            // Collections from this loader always go into the storage's purchased category.
            return _templateStorage.GetPurchasedCategory();
        }

        protected override async Task<PurchasedConfig> GetConfigAsync(IDirectoryInfo directory)
        {
            return await _configsUpdater.GetPurchasedConfig(directory).FreeContext();
        }

        protected override void RaiseCategoryLoaded(INewTemplateCollectionModel[] collections)
        {
            // Reports through the purchased-category event, not a general one.
            _templateReporter.RaisePurchasedCategoryLoaded(collections);
        }
    }
}
