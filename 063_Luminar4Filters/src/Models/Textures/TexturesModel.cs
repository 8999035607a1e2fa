/*
 * Shared base for texture pickers: it wraps a texture data model, publishes its current texture,
 * and reaches the resources provider for the built-in, promo, custom, purchased and membership
 * texture lists. CurrentTexture is refreshed only when the data model raises ValueChanged, after
 * which the model's own ValueChanged passes it on. Loading a custom texture copies the file into
 * the custom directory and applies it. It then stores the path in settings through the subclass.
 * Subclasses supply the settings persistence and folder paths. A background folder-hash check
 * tells callers when the custom directory's contents changed.
 */
using Common.Core.DataModels;
using Common.Core.Storages.Files;
using Common.Files.Helpers;
using Common.Infrastructure.Common.ProcessHelper;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Web.Interfaces;
using Luminar.Filters.Helpers;
using Luminar.Filters.Models.Effects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.IO.Abstractions;

namespace Luminar4.Filters.Models.Textures
{
    public interface ITexturesModel
    {
        event Action<ResourceInfo> ValueChanged;
        event Action UpdateTexturesLocks;
        ResourceInfo CurrentTexture { get; }
        string Name { get; }
        string ParamName { get; }
        string EffectName { get; }
        string TextureName { get; }
        void SetTexture(ResourceInfo resourceInfo);
        string GetParentFilterName();
        ResourceInfo CreateCustomResourceInfo(string pathToFile);
        string GetCustomTextureFolderPath();
        Task<bool> CheckIsCustomItemsChangedAsync();
        void ShowCustomItems();
        IEnumerable<ResourceInfo> GetResources();
        IEnumerable<ResourceInfo> GetPromoResources();
        IEnumerable<ResourceInfo> GetCustomResources();
        IEnumerable<ResourceInfo> GetPurchasedResources();
        IEnumerable<ResourceInfo> GetXMembershipResources();
        ResourceInfo LoadCustomTexture(string pathToSourceFile, string pathToOutputFile);
        void GoToShop();
    }

    public abstract class TexturesModel : ITexturesModel
    {
        private readonly ITextureDataModel _datamodel;
        private readonly IExtensionsManager _extensionsManager;
        private readonly TexturesSaver _texturesSaver;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Hash of the custom resources directory from the last check that found a change; it
        /// starts null, so the first check that gets a hash reports a change.
        /// </summary>
        private string _folderHash;
        /// <summary>
        /// Subclasses decide which settings entry holds the custom texture path and which folders
        /// hold custom and preview textures.
        /// </summary>
        public abstract void SaveToSettings(string pathToFile);
        public abstract string GetCustomTextureFilePath();
        public abstract string GetCustomTextureFolderPath();
        public abstract string GetDefaultPreviewFolderPath();
        public abstract string GetDefaultSelectedPreviewFolderPath();

        protected ICommonSettings Settings { get; }
        protected IAnalyticsSender AnalyticsSender { get; }
        protected IResourcesProvider ResourcesProvider { get; }

        protected TexturesModel(ITextureDataModel datamodel, ICommonSettings settings,
            IResourcesProvider resourcesProvider, IAnalyticsSender analyticsSender, IExtensionsManager extensionsManager, 
            IFileSystem fileSystem)
        {
            ResourcesProvider = resourcesProvider;
            _datamodel = datamodel;
            _fileSystem = fileSystem;
            _extensionsManager = extensionsManager;
            Settings = settings;

            // The subscription keeps CurrentTexture following the data model, and the next line
            // seeds it so it holds a value before any change arrives.
            _datamodel.ValueChanged += OnValueChanged;
            CurrentTexture = TexturesOptionalDataHelper.GetResourceInfo(_datamodel);

            _texturesSaver = new TexturesSaver(resourcesProvider);
            AnalyticsSender = analyticsSender;

            // Asset lock updates from the extensions manager are passed on unchanged as
            // UpdateTexturesLocks.
            extensionsManager.UpdateAssetsLocks += OnUpdateAssetsLocks;
        }

        private void OnUpdateAssetsLocks()
        {
            UpdateTexturesLocks?.Invoke();
        }

        public event Action<ResourceInfo> ValueChanged;
        public ResourceInfo CurrentTexture { get; private set; }
        public event Action UpdateTexturesLocks;

        public string Name => _datamodel.Name;
        public string ParamName => _datamodel.ParamName;
        public string EffectName => _datamodel.EffectName;
        public string TextureName => _datamodel.OptionalDataInfo;

        /// <summary>
        /// Writes the texture to the data model and sends a BlendModeChanged analytics event;
        /// CurrentTexture is not set here but only through OnValueChanged.
        /// </summary>
        public virtual void SetTexture(ResourceInfo resourceInfo)
        {
            _datamodel.UpdateTexture(resourceInfo);
            SendAnalytics();
        }

        public string GetParentFilterName()
        {
            return _datamodel.GetParentFilterName();
        }

        private void OnValueChanged()
        {
            // CurrentTexture is read back from the data model, so listeners receive the same value
            // the property holds.
            CurrentTexture = TexturesOptionalDataHelper.GetResourceInfo(_datamodel);
            ValueChanged?.Invoke(CurrentTexture);
        }

        public virtual ResourceInfo CreateCustomResourceInfo(string pathToFile)
        {
            return new ResourceInfo(pathToFile);
        }

        /// <summary>
        /// Runs on a thread-pool task and returns true only when a hash is obtained and differs
        /// from the cached one, which it then replaces. For example, hashes h1, h1, h2 return true,
        /// false, true. A null hash returns false and leaves the cache as it was.
        /// </summary>
        public Task<bool> CheckIsCustomItemsChangedAsync()
        {
            return Task.Run(() =>
            {
                var itemsDirectory = ResourcesProvider.GetCustomResourcesDirectoryPath();
                var folderHash = DirectoryOperationsHelper.GetDirectoryHash(itemsDirectory);
                if (folderHash != null && folderHash != _folderHash)
                {
                    _folderHash = folderHash;
                    Log.Info($"Folder ({itemsDirectory}) hash changed to {_folderHash}");

                    return true;
                }

                return false;
            });
        }

        public void ShowCustomItems()
        {
            var itemsDirectory = ResourcesProvider.GetCustomResourcesDirectoryPath();
            // The folder is opened only when DirectoryOperationsHelper.CreateDirectory returns
            // true.
            if (DirectoryOperationsHelper.CreateDirectory(itemsDirectory))
            {
                ProcessHelper.Start(itemsDirectory, true);
            }
        }

        public IEnumerable<ResourceInfo> GetResources()
        {
            return ResourcesProvider.GetResources();
        }

        public IEnumerable<ResourceInfo> GetPromoResources()
        {
            return ResourcesProvider.GetPromoResources();
        }

        public IEnumerable<ResourceInfo> GetCustomResources()
        {
            return ResourcesProvider.GetCustomResources();
        }

        /// <summary>
        /// Returns an empty list when the provider gives no purchased directory path or that
        /// directory does not exist.
        /// </summary>
        public IEnumerable<ResourceInfo> GetPurchasedResources()
        {
            var res = new List<ResourceInfo>();
            var portraiturePurchasedResourcesDirPath = ResourcesProvider.GetPurchasedResourcesDirectoryPath();
            if (!string.IsNullOrEmpty(portraiturePurchasedResourcesDirPath) &&
                Directory.Exists(portraiturePurchasedResourcesDirPath))
            {
                res = ResourcesProvider.GetPurchasedResources(portraiturePurchasedResourcesDirPath).ToList();
            }

            return res;
        }

        /// <summary>
        /// Gives an empty list when the installed-assets list is null or the membership directory
        /// is missing. Otherwise each subdirectory whose name is not among the installed asset
        /// values is excluded by full path. For subfolders A and B with only A installed, B's full
        /// path is excluded. Names are matched with the list's default, case-sensitive string
        /// comparison.
        /// </summary>
        public IEnumerable<ResourceInfo> GetXMembershipResources()
        {
            var res = new List<ResourceInfo>();

            var assetsInstalled = _extensionsManager.AssetsInstalledList?.Select(x => x.Value).ToList();
            var xMembershipResourcesDirPath = ResourcesProvider.GetXMembershipResourcesDirectoryPath();

            if (assetsInstalled != null
                && !string.IsNullOrEmpty(xMembershipResourcesDirPath)
                && Directory.Exists(xMembershipResourcesDirPath))
            {
                var directoriesToExclude = _fileSystem.DirectoryInfo.New(xMembershipResourcesDirPath).EnumerateDirectories()
                    .Where(x => !assetsInstalled.Contains(x.Name))
                    .Select(x => x.FullName)
                    .ToList();
                res = ResourcesProvider
                    .GetXMembershipResources(xMembershipResourcesDirPath, directoriesToExclude).ToList();
            }

            return res;
        }

        /// <summary>
        /// Основной метод для загрузки кастомного файла
        /// </summary>
        public ResourceInfo LoadCustomTexture(string pathToSourceFile, string pathToOutputFile)
        {
            // The steps run in order: copy the file, build the ResourceInfo from the output path,
            // apply it through SetTexture, store its FilePath in settings, then send the load
            // event. So one load sends both the BlendModeChanged and the OverlayLoad events.
            _texturesSaver.TrySaveToCustomResources(pathToSourceFile, pathToOutputFile, out var fullFileName);
            var resourceInfo = CreateCustomResourceInfo(pathToOutputFile);
            SetTexture(resourceInfo);
            SaveToSettings(resourceInfo.FilePath);
            SendTextureLoadAnalytics();

            return resourceInfo;
        }

        public void GoToShop()
        {
            _extensionsManager.GoToShop();
        }

        #region Analytics
        private void SendAnalytics()
        {
            // The key joins effect and parameter names with a dot, so effect Texture and parameter
            // Image give Texture.Image, mapped to the texture name from the data model.
            var textureNamePair = new Dictionary<string, string> { { $"{EffectName}.{ParamName}", TextureName } };
            var filterName = GetParentFilterName();
            AnalyticsSender.SendAnalyticsEvent(AnalyticsEventsEnum.BlendModeChanged,
                                               (filterName, textureNamePair));
        }

        private void SendTextureLoadAnalytics()
        {
            AnalyticsSender.SendAnalyticsEvent(AnalyticsEventsEnum.OverlayLoad, GetParentFilterName());
        }
        #endregion
    }
}
