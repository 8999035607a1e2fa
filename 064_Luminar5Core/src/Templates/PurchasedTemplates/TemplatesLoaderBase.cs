/*
 * Installs a purchased template archive. LoadTemplatesAsync extracts it to a temporary folder,
 * reads its config through the subclass, and moves the extracted subfolders into a category folder
 * under TemplatesDir named after the config identifier. It then keeps the GUID-named collection
 * folders that CanAddCollection accepts, deserializes each one in turn, attaches them to the
 * subclass category, sends an analytics event and lets the subclass raise its loaded notification.
 * The base constructor never sets TemplatesDir, so a subclass must assign it before any load call.
 * Failures are only logged and shown through the returned id.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Files.FileSystem;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.PurchasedTemplates.ConfigDeserializing;
using Luminar5.Core.Templates.Storages;

namespace Luminar5.Core.Templates.PurchasedTemplates
{
    /// <summary>
    /// Provides functionality to load templates and template collection.
    /// </summary>
    public abstract class TemplatesLoaderBase : ITemplatesLoader
    {
        private readonly ITemplatesDeserializer _templatesDeserializer;
        private readonly INewTemplateStorage _templateStorage;
        /// <summary>
        /// Root folder that receives category folders. It stays null until the subclass assigns it.
        /// </summary>
        protected IDirectoryInfo TemplatesDir;
        /// <summary>
        /// Built from "*" plus the app's template extension, so an extension ".x" gives "*.x". It
        /// is matched against folder names inside a collection, so templates are folders.
        /// </summary>
        private readonly string _templateSearchPattern;
        private readonly IArchiver _archiver;

        #region Abstract Methods

        protected abstract INewTemplateCategoryModel GetCategory();

        protected abstract void RaiseCategoryLoaded(INewTemplateCollectionModel[] collections);

        /// <summary>
        /// A null result makes LoadTemplatesAsync log a warning and return the empty GUID.
        /// </summary>
        protected abstract Task<PurchasedConfig> GetConfigAsync(IDirectoryInfo directory);

        #endregion

        protected TemplatesLoaderBase(ITemplatesDeserializer templatesDeserializer, INewTemplateStorage templateStorage,
                IArchiver archiver, IAppSettings appSettings)
        {
            _templatesDeserializer = templatesDeserializer;
            _templateStorage = templateStorage;
            _templateSearchPattern = "*" + appSettings.TemplateExtension;
            _archiver = archiver;
        }

        /// <summary>
        /// Asynchronously loads template collection from the specified path.
        /// </summary>
        /// <param name="templateCollectionPath">The path to the template collection.</param>
        /// <returns>A task representing the asynchronous operation, where the task result is the GUID of the loaded template collection.</returns>
        public async Task<string> LoadTemplateCollectionAsync(string templateCollectionPath)
        {
            TemplatesDir.SafeDeleteEmptySubDirectories();

            return await LoadTemplatesAsync(templateCollectionPath).FreeContext();
        }

        /// <summary>
        /// Asynchronously loads templates from the specified path.
        /// </summary>
        /// <param name="templateCollectionPath">The path to the templates collection.</param>
        /// <returns>A task representing the asynchronous operation, where the task result is the GUID of the loaded templates.</returns>
        public async Task<string> LoadTemplatesAsync(string templateCollectionPath)
        {
            using IDisposableDirectoryInfo disposableDirectory = _archiver.ExtractToTempDirectory(templateCollectionPath);

            // The extracted folder is disposed when this method exits through the using
            // declaration, so every move out of it happens inside this method.
            IDirectoryInfo rootDir = disposableDirectory?.DirectoryInfo;
            // Until the identifier is validated, failures return the empty GUID string. After
            // validation, the identifier is returned even when later steps fail.
            string uid = Guid.Empty.ToString();
            if (rootDir == null || !rootDir.Exists)
            {
                Log.Warning("LoadPreset. Could not extract " + templateCollectionPath + " to temp folder");
                return uid;
            }

            PurchasedConfig config = await GetConfigAsync(rootDir);
            if (config == null)
            {
                Log.Warning("LoadPreset. Collection config not valid or not exist in " + rootDir.FullName);
                return uid;
            }

            // The identifier becomes a folder name under TemplatesDir, so it has to be a single
            // plain path segment.
            if (!IsPlainDirectoryName(config.Identifier))
            {
                Log.Warning("LoadPreset. Collection identifier is not a valid folder name in " + rootDir.FullName);
                return uid;
            }

            string categoryUid = config.Identifier;
            uid = categoryUid;
            // An existing folder of that name is reused, so installing the same identifier again
            // merges into it. Null here means neither lookup nor creation produced a folder.
            IDirectoryInfo categoryDir = TryCreateSubdirectory(TemplatesDir, categoryUid);
            if (categoryDir == null)
            {
                Log.Warning("Category " + categoryUid + " GUID exists");
                return uid;
            }

            // Moves each top-level subfolder of the extracted archive into the category folder.
            // Loose files at the archive root are not moved.
            rootDir.EnumerateDirectories().ForEachNullSafe(x => x.MoveTo(categoryDir));
            // Scans the whole category folder, so collection folders left by earlier installs are
            // judged again by CanAddCollection.
            IReadOnlyCollection<IDirectoryInfo> collectionDirectories = GetCollectionDirectories(categoryDir);
            if (!collectionDirectories.HasItems())
            {
                Log.Warning("LoadPreset. Preset collection does not exist in " + rootDir.FullName +
                            " or exist in Luminar");
                return uid;
            }

            // Collections are deserialized one after another and all gathered before any is added
            // to the category.
            INewTemplateCollectionModel[] collections =
                await GetCollectionsAsync(collectionDirectories).ToArrayAsync().FreeContext();
            GetCategory().AddChildren(collections);

            // Analytics and the subclass notification run only after the collections are attached.
            Analytics.Send(AnalyticsEventsEnum.SubscriptionPlugInInstalled);
            RaiseCategoryLoaded(collections);

            return uid;
        }

        /// <summary>
        /// For example, "abc" passes, while null, "   ", "..", and "a/b" fail.
        /// </summary>
        private static bool IsPlainDirectoryName(string name)
        {
            return !string.IsNullOrWhiteSpace(name)
                   && name != "." && name != ".."
                   && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                   && name.IndexOf(System.IO.Path.DirectorySeparatorChar) < 0
                   && name.IndexOf(System.IO.Path.AltDirectorySeparatorChar) < 0;
        }

        private static IDirectoryInfo TryCreateSubdirectory(IDirectoryInfo parentDir, string subDirName)
        {
            return parentDir.GetChildDir(subDirName) ?? parentDir.CreateSubdirectory(subDirName);
        }

        /// <summary>
        /// Yields collections in directory order and awaits each deserialization before starting
        /// the next.
        /// </summary>
        private async IAsyncEnumerable<INewTemplateCollectionModel> GetCollectionsAsync(
            IEnumerable<IDirectoryInfo> directories)
        {
            foreach (IDirectoryInfo item in directories.OrEmptyIfNull())
            {
                INewTemplateCollectionModel collection =
                    await _templatesDeserializer.GetTemplateCollectionAsync(item).FreeContext();

                yield return collection;
            }
        }

        /// <summary>
        /// Returns null for a null directory. The filters run in order, so CanAddCollection, which
        /// can change storage, only sees GUID-named folders, and ToArray makes it run once per
        /// folder.
        /// </summary>
        private IReadOnlyCollection<IDirectoryInfo> GetCollectionDirectories(IDirectoryInfo directory)
        {
            if (directory == null)
                return null;

            return directory.EnumerateDirectories()
                .Where(x => x.Name.IsGuid())
                .Where(CanAddCollection)
                .WhereNotNull()
                .Where(x => x.Exists)
                .ToArray();
        }

        private bool CanAddCollection(IDirectoryInfo directoryInfo)
        {
            string collectionName = directoryInfo.Name;
            if (_templateStorage.TryGetCollection(collectionName, out INewTemplateCollectionModel collection))
            {
                // The collection id is already loaded from a different folder as an XMembership
                // collection, so this folder is accepted without checking its templates.
                if (!collection.GetIsSameDirectory(directoryInfo) && collection.GetIs(TemplateType.XMembership))
                    return true;

                // A promo copy is removed from the marketplace category, and the new folder is
                // then judged by its templates like an unknown one.
                if (collection.IsPromoVersion)
                {
                    _templateStorage.GetMarketplaceCategory().RemoveChild(collection);
                }
                else
                {
                    Log.Info("LoadPurchasedTemplates. Collection " + directoryInfo.Name +
                             " already exist in Luminar storage");
                    return false;
                }
            }

            // The folder is accepted only if at least one top-level folder matching the template
            // pattern is not already in storage.
            IDirectoryInfo[] templates = directoryInfo
                .EnumerateDirectories(_templateSearchPattern, System.IO.SearchOption.TopDirectoryOnly)
                .Where(x => !IsTemplateExistInStorage(x)).ToArray();

            return templates.HasItems();
        }

        private bool IsTemplateExistInStorage(IDirectoryInfo directoryInfo)
        {
            bool exist = false;
            // With the pattern "*.x", a folder "<guid>.x" gives the GUID part for lookup. Names
            // that are not GUIDs always count as not stored.
            string templateName = System.IO.Path.GetFileNameWithoutExtension(directoryInfo.Name);
            if (templateName.IsGuid())
            {
                INewTemplateModel template = _templateStorage.GetTemplateByGuid(templateName);
                // Both sides are typed as the interface, so == compares references.
                if (template != null && template.Directory == directoryInfo)
                {
                    Log.Info("LoadPurchasedTemplates. Preset " + templateName + " already exist in Luminar storage");
                    exist = true;
                }
            }

            return exist;
        }
    }
}
