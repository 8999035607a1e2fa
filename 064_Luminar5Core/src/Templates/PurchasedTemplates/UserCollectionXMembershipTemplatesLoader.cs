/*
 * XMembership variant of the purchased-template loader. It installs into a hidden folder taken
 * from the paths provider, reads configs through a ConfigsUpdater, files collections under the
 * storage's XMembership category, and reports them through the template reporter. It also listens
 * for user changes from the license checker and starts a background XMembership reload on each
 * one.
 */
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Files.FileSystem;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Web.Licensing;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.PurchasedTemplates.ConfigDeserializing;
using Luminar5.Core.Templates.Storages;
using Luminar5.Core.Templates.UserTemplates;

namespace Luminar5.Core.Templates.PurchasedTemplates
{
    /// <summary>
    /// Provides functionality to load templates and template collection.
    /// </summary>
    public class UserCollectionXMembershipTemplatesLoader : TemplatesLoaderBase
    {
        /// <summary>
        /// Kept separately because the base class holds its own storage field privately.
        /// </summary>
        private readonly INewTemplateStorage _templateStorage;
        private readonly ITemplateReporter _templateReporter;
        private readonly ITemplatesProvider _templatesProvider;
        private readonly ConfigsUpdater _configsUpdater;

        public UserCollectionXMembershipTemplatesLoader(
            ITemplatesDeserializer templatesDeserializer,
            INewTemplateStorage templateStorage,
            ITemplateReporter templateReporter,
            ITemplatesProvider templatesProvider,
            IPathsProvider pathsProvider,
            ILicenseChecker licenseChecker,
            IFileSystem fileSystem, IArchiver archiver, IAppSettings appSettings)
            : base(templatesDeserializer, templateStorage, archiver, appSettings)
        {
            _templateStorage = templateStorage;
            _templateReporter = templateReporter;
            _templatesProvider = templatesProvider;
            licenseChecker.UserChanged += OnUserChanged;

            string pathToTemplates = pathsProvider.GetXMembershipTemplatesFolderPath();
            // CreateDirectory returns the existing folder if one is present, so construction works
            // on repeat runs. TemplatesDir must be set here because the base class never assigns
            // it.
            TemplatesDir = fileSystem.Directory.CreateDirectory(pathToTemplates);
            TemplatesDir.Attributes |= FileAttributes.Hidden;

            // Created after TemplatesDir is assigned, because it receives that folder.
            _configsUpdater = new ConfigsUpdater(fileSystem, pathsProvider, TemplatesDir);
        }

        protected override INewTemplateCategoryModel GetCategory()
        {
            return _templateStorage.GetXMembershipCategory();
        }

        protected override async Task<PurchasedConfig> GetConfigAsync(IDirectoryInfo directory)
        {
            return await _configsUpdater.GetPurchasedConfig(directory).FreeContext();
        }

        protected override void RaiseCategoryLoaded(INewTemplateCollectionModel[] collections)
        {
            _templateReporter.RaiseXMembershipCategoryLoaded(collections);
        }

        private void OnUserChanged(string userName)
        {
            // The reload runs on the thread pool and is not awaited, so the event handler returns
            // at once. The returned task is handed to DontAwaitLogError.
            Task.Run(() => _templatesProvider.ReloadXMembershipAsync().FreeContext()).DontAwaitLogError();
        }
    }
}
