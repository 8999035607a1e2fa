/*
 * Builds overlay categories from folders on disk through IOverlaysFactory. DeserializeAsync first
 * builds the user category from custom resources on the calling thread. It then loads the free,
 * purchased and X Membership folders in parallel background tasks, each only when its folder
 * exists. An overlay folder holds config.json and may hold a localizations subfolder, which
 * supplies the name and description in the current language, with English as the fallback.
 * Asset-load and user-change events, subscribed in the constructor, rebuild the purchased or X
 * Membership category and report it through OverlaysChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Storages.Files;
using Common.Files.FileSystem;
using Common.Localizer;
using Common.Localizer.Enums;
using Common.Localizer.Helpers;
using Common.Localizer.Interfaces;
using Common.Settings;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Enums;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Serialization;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Serialization.DataModels;
using MiplWrapper;
using Newtonsoft.Json;
using CategoryConfig = Luminar5.Core.Overlays.Serialization.DataModels.CategoryConfig;

namespace Luminar5.Core.Overlays.Serialization
{
    /// <summary>
    /// Provide overlays deserializing as <see cref="OverlayCategory"/>.
    /// </summary>
    internal partial class OverlaysDeserializer : IOverlaysDeserializer
    {
        #region Public event

        /// <summary>
        /// Fires when overlays are changed.
        /// </summary>
        public event Action<IOverlayCategoryModel, OverlayType> OverlaysChanged;

        #endregion

        #region Private const

        /// <summary>
        /// Read from inside each overlay's own folder by CreateOverlay.
        /// </summary>
        private const string ConfigFileName = "config.json";

        /// <summary>
        /// Subfolder of an overlay or category folder; GetLocalizationFilePath joins it with the
        /// language's strings file.
        /// </summary>
        protected internal const string LocalizationsDirName = "localizations";

        /// <summary>
        /// Keys looked up in the dictionary from GetTranslations; a missing key leaves the name or
        /// description to the fallbacks below.
        /// </summary>
        private const string NameLocalizationKey = "Name";
        private const string DescriptionLocalizationKey = "Description";
        /// <summary>
        /// Last-resort overlay name, used only when there is no Name translation and the image file
        /// name comes out null.
        /// </summary>
        private const string OverlayNameDefault = "Texture";

        /// <summary>
        /// Used for every user image, and for config overlays whose opacity is absent or
        /// unparsable.
        /// </summary>
        private const float OverlayOpacityDefault = 0.5f;

        #endregion Private const 

        #region Private fields

        private readonly IOverlaysFactory _overlaysFactory;
        private readonly IFileSystem _fileSystem;
        private readonly OverlayResourcesProvider _resourcesProvider;
        private readonly IDirectoryInfo _freeResourcesDirectory;
        private readonly ITranslationData _currentTranslation;
        private readonly string _xMembershipOverlaysFolderPath;
        private readonly string _purchasedOverlaysFolderPath;
        private readonly IPerformanceLogger _logger;
        private readonly IExtensionsManager _extensionsManager;

        #endregion Private fields

        #region Ctor

        /// <summary>
        /// Constructor of <see cref="OverlaysDeserializer"/>.
        /// </summary>
        public OverlaysDeserializer(IOverlaysFactory overlaysFactory,
            IPathsProvider pathsProvider,
            IFileSystem fileSystem,
            IAssetsLoader assetsLoader,
            ILicenseChecker licenseChecker,
            IExtensionsManager extensionsManager)
        {
            _overlaysFactory = overlaysFactory;
            _fileSystem = fileSystem;
            _extensionsManager = extensionsManager;
            _resourcesProvider = new OverlayResourcesProvider(pathsProvider);
            // The free overlays live under the profiles folder at OverlayTextures/Free; the other
            // two roots come straight from the paths provider.
            string freeOverlaysFolder = Path.Combine(pathsProvider.GetProfilesFolderPath(), "OverlayTextures", "Free");
            _freeResourcesDirectory = fileSystem.DirectoryInfo.New(freeOverlaysFolder);
            _purchasedOverlaysFolderPath = pathsProvider.GetPurchasedOverlaysFolderPath();
            _xMembershipOverlaysFolderPath = pathsProvider.GetXMembershipOverlaysFolderPath();
            // The translation object is fetched once here, and GetTranslations reads its Language
            // on every call.
            _currentTranslation = Translator.Instance.GetCurrentTranslation();
            _logger = LoggersFactory.CreatePerformanceLogger();

            // These handlers rebuild categories on whatever thread raises the event, outside
            // DeserializeAsync.
            assetsLoader.AssetLoaded += OnAssetLoaded;
            assetsLoader.PurchaseAssetLoaded += OnPurchasedAssetLoaded;
            licenseChecker.UserChanged += OnUserChanged;
        }

        #endregion Ctor

        #region Public methods

        /// <summary>
        /// Deserializes overlays.
        /// </summary>
        public async Task DeserializeAsync()
        {
            using (_logger.WithMessage("Textures loading"))
            {
                var customResources = _resourcesProvider.GetCustomResources();
                // User overlays get a fresh GUID on each run, so their ids are not stable across
                // loads.
                var userOverlays = CreateOverlays(customResources, OverlayType.User);
                var name = "My Images".Translate();
                var description = "Explore a variety of spectacular creative assets on the Luminar Marketplace including Presets, Skies, LUTs, and more.";

                // The user category has a single unnamed pack that holds all custom images.
                var pack = new OverlayPack(string.Empty, userOverlays);
                _overlaysFactory.CreateOverlayCategory(Guid.NewGuid(), name, OverlayType.User, description, pack.ToSingleItemList());

                var backgroundTasks = new List<Task>();
                
                var purchasedOverlaysDirectory = _fileSystem.DirectoryInfo.New(_purchasedOverlaysFolderPath);
                var xMembershipOverlaysDirectory = _fileSystem.DirectoryInfo.New(_xMembershipOverlaysFolderPath);

                if (_freeResourcesDirectory.Exists)
                {
                    // The out result is discarded; the work counts only for what the factory does
                    // while creating each category.
                    backgroundTasks.Add(Task.Run(() => TryDeserializeOverlays(_freeResourcesDirectory, out _)));
                }

                if (purchasedOverlaysDirectory.Exists)
                {
                    backgroundTasks.Add(Task.Run(() => DeserializePurchasedOverlays(purchasedOverlaysDirectory)));
                }

                if (xMembershipOverlaysDirectory.Exists)
                {
                    backgroundTasks.Add(Task.Run(() => DeserializeXMembershipOverlays(xMembershipOverlaysDirectory)));
                }

                // Do not block UI thread
                await Task.WhenAll(backgroundTasks)
                    .FreeContext();
            }
        }

        /// <summary>
        /// Returns false with null overlays when the directory is missing, or when any exception
        /// occurs while reading, after logging it.
        /// </summary>
        public bool TryDeserializeOverlays(IDirectoryInfo collectionsDirectory, out IReadOnlyCollection<IOverlayCategoryModel> overlays)
        {
            if (collectionsDirectory.Exists)
            {
                try
                {
                    // ToArray forces the lazy query from DeserializeOverlays to run inside the
                    // try; without it, exceptions would surface later, at the caller's
                    // enumeration, outside this catch.
                    overlays = DeserializeOverlays(collectionsDirectory).ToArray();
                    return true;
                }
                catch (Exception e)
                {
                    Log.Error($"Error deserialize overlays in directory {collectionsDirectory}", e);
                }
            }

            overlays = null;
            return false;
        }

        private IEnumerable<IOverlayCategoryModel> DeserializeOverlays(IDirectoryInfo collectionsDirectory)
        {
            // Only subfolders whose names parse as GUIDs are read; WhereNotNull drops the ones
            // whose safe creation returned null.
            return collectionsDirectory.EnumerateDirectories()
                .Where(x => x is { } && x.Name.IsGuid())
                .Select(CreateOverlayCategorySafe)
                .WhereNotNull();
        }

        /// <summary>
        /// Rebuilds the whole X Membership category each time; it is called from DeserializeAsync
        /// and from both event handlers.
        /// </summary>
        private IOverlayCategoryModel DeserializeXMembershipOverlays(IDirectoryInfo collectionsDirectory)
        {
            var name = "Х Membership".Translate();
            var description = string.Empty;
            // Only folders named in the installed-assets list are read; a null list or a missing
            // folder gives an empty category, which is still created.
            var assetsInstalled = _extensionsManager.AssetsInstalledList?.Select(x => x.Value).ToList();
            var pack = (assetsInstalled != null && collectionsDirectory.Exists)
                ? collectionsDirectory.EnumerateDirectories().Where(x => x.Name.IsGuid() && assetsInstalled.Contains(x.Name))
                : new List<IDirectoryInfo>();

            var res = pack
                .Select(x => ReadOverlayCategory(x, OverlayType.XMembership))
                .Where(pack => pack is { Children: { } })
                .ToList();

            (Guid key, IOverlayCategoryModel value) = _overlaysFactory.GetXMembershipCategory();
            // Reuses the key of the existing X Membership category, so a rebuild keeps its id; a
            // new GUID is made only when the factory has none yet.
            var guid = value is { } ? key : Guid.NewGuid();
            return _overlaysFactory.CreateOverlayCategory(guid, name, OverlayType.XMembership, description, res);
        }

        /// <summary>
        /// Same flow as the X Membership rebuild, except that any GUID-named subfolder counts and
        /// no installed-assets filter applies.
        /// </summary>
        private IOverlayCategoryModel DeserializePurchasedOverlays(IDirectoryInfo collectionsDirectory)
        {
            var name = "Purchased".Translate();
            var description = string.Empty;
            var resources = collectionsDirectory.Exists
                ? collectionsDirectory.EnumerateDirectories().Where(x => x is { } && x.Name.IsGuid())
                : new List<IDirectoryInfo>();

            var res = resources
                .Select(x => ReadOverlayCategory(x, OverlayType.Purchased))
                .Where(pack => pack is { Children: { } })
                .ToList();

            (Guid key, IOverlayCategoryModel value) = _overlaysFactory.GetPurchasedCategory();
            // Keeps the purchased category's existing id on rebuild, for the same reason as the X
            // Membership category.
            var guid = value is { } ? key : Guid.NewGuid();
            return _overlaysFactory.CreateOverlayCategory(guid, name, OverlayType.Purchased, description, res);
        }

        private IOverlayCategoryModel CreateOverlayCategorySafe(IDirectoryInfo directory)
        {
            return ExecuteHelper.ExecuteSafe(() => CreateOverlayCategory(directory)); // return category if there are no exceptions
        }

        /// <summary>
        /// Returns null unless the category identifier is a GUID and at least one overlay was
        /// found, so empty categories never reach the factory.
        /// </summary>
        private IOverlayCategoryModel CreateOverlayCategory(CategoryConfig categoryConfig,
            IReadOnlyCollection<IOverlayModel> freeOverlays,
            IDirectoryInfo directoryInfo)
        {
            if (IsOverlayCategoryConfigValid(categoryConfig) && freeOverlays.HasItems())
            {
                var guid = Guid.Parse(categoryConfig.Identifier);
                
                var translations = GetTranslations(directoryInfo);
                // TryGetValue leaves name or description null when the key is absent; the null is
                // passed on to the pack and the category as is.
                translations.TryGetValue(NameLocalizationKey, out var name);
                translations.TryGetValue(DescriptionLocalizationKey, out var description);

                var pack = new OverlayPack(name, freeOverlays);

                // Categories built here are always typed Free and have one pack named like the
                // category.
                return _overlaysFactory.CreateOverlayCategory(guid, name, OverlayType.Free, description, pack.ToSingleItemList());
            }

            return null;
        }

        private IOverlayModel CreateOverlaySafe(IDirectoryInfo overlayDir, OverlayType overlayType)
        {
            return ExecuteHelper.ExecuteSafe(() => CreateOverlay(overlayDir, overlayType)); // return overlay if there are no exceptions
        }

        private IOverlayModel CreateOverlay(IDirectoryInfo overlayDir, OverlayType overlayType)
        {
            // A missing or unreadable config.json throws here; CreateOverlaySafe is the wrapper
            // that contains such exceptions.
            OverlayConfig config = JsonConvert.DeserializeObject<OverlayConfig>(overlayDir.GetFile(ConfigFileName).ReadAllText());
            IOverlayModel overlayModel = null;

            // Validation guarantees that the Guid.Parse just below cannot throw.
            if (IsOverlayConfigValid(config))
            {
                var guid = Guid.Parse(config.Identifier);

                var translations = GetTranslations(overlayDir);

                IFileInfo overlayImage = overlayDir.GetFile(config.Path);
                IFileInfo overlayPreview = config.PreviewPath != null ? overlayDir.GetFile(config.PreviewPath) : null;

                // Name order: translated Name, then image file name without extension (for example
                // ".../Grain.png" gives "Grain"), then "Texture".
                string name = translations.ContainsKey(NameLocalizationKey)
                    ? translations[NameLocalizationKey]
                    : Path.GetFileNameWithoutExtension(overlayImage?.FullName) ?? OverlayNameDefault;

                // NumberStyles.Float with InvariantCulture accepts "0.75" as 0.75f but rejects
                // "0,75", so the second, like a null value, falls back to 0.5.
                if (!float.TryParse(config.OverlayProperties?.Opacity,
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out float opacity))
                {
                    opacity = OverlayOpacityDefault;
                }

                // A missing blend means Normal; a present one goes through MiplBlendMode.TryParse,
                // and its nullable result is passed on unchanged.
                MiplBlendMode? blendMode = config.OverlayProperties?.Blend != null
                    ? MiplBlendMode.TryParse(config.OverlayProperties?.Blend)
                    : MiplBlendMode.Normal;

                // Config overlays pass the ScaleMode enum's zero value, whereas user images in
                // CreateOverlays get ScaleMode.Fit.
                overlayModel = _overlaysFactory.CreateOverlay(guid, name, overlayType, overlayImage, opacity, blendMode, default(ScaleMode), overlayPreview);
            }

            return overlayModel;
        }

        /// <summary>
        /// Tries the current language's strings file first, then the English one, and returns an
        /// empty dictionary when neither exists.
        /// </summary>
        private Dictionary<string, string> GetTranslations(IDirectoryInfo directoryInfo)
        {
            Dictionary<string, string> localization = new();

            TranslationLanguagesEnum currentLanguage = _currentTranslation.Language;
            string localizationFilePath = GetLocalizationFilePath(directoryInfo, currentLanguage);
            if (!_fileSystem.File.Exists(localizationFilePath))
            {
                localizationFilePath = GetLocalizationFilePath(directoryInfo, TranslationLanguagesEnum.English);
            }

            if (_fileSystem.File.Exists(localizationFilePath))
            {
                // Existence is checked through the injected file system, but the lines are read
                // through the static File class.
                localization = TranslationHelper.GetStringsDictionary(File.ReadAllLines(localizationFilePath).ToList());
            }

            return localization;
        }

        /// <summary>
        /// Builds &lt;folder&gt;/localizations/&lt;language strings file&gt;.
        /// </summary>
        private static string GetLocalizationFilePath(IDirectoryInfo directoryInfo, TranslationLanguagesEnum currentLanguage)
        {
            string translationFile = currentLanguage.GeLanguageData().StringsFile;

            return Path.Combine(directoryInfo.FullName, LocalizationsDirName, translationFile);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Null fails; otherwise the identifier must be GUID text, which is what makes Guid.Parse
        /// in CreateOverlayCategory hold.
        /// </summary>
        private static bool IsOverlayCategoryConfigValid(CategoryConfig categoryConfig)
        {
            if (categoryConfig is null)
            {
                return false;
            }

            return categoryConfig.Identifier.IsGuid();
        }

        /// <summary>
        /// Same rule as for category configs, guarding Guid.Parse in CreateOverlay.
        /// </summary>
        private bool IsOverlayConfigValid(OverlayConfig overlayConfig)
        {
            if (overlayConfig is null)
            {
                return false;
            }

            return overlayConfig.Identifier.IsGuid();
        }

        /// <summary>
        /// Makes one overlay per custom resource, with default opacity, Normal blend and Fit
        /// scaling; no resources give an empty list.
        /// </summary>
        private IReadOnlyCollection<IOverlayModel> CreateOverlays(IEnumerable<ResourceInfo> customResources, OverlayType type)
        {
            var overlays = new List<IOverlayModel>();
            
            foreach (var resource in customResources)
            {
                var overlayImage = _fileSystem.FileInfo.New(resource.FilePath);
                var overlay = _overlaysFactory.CreateOverlay(Guid.NewGuid(), resource.Name, type, overlayImage, OverlayOpacityDefault, MiplBlendMode.Normal, ScaleMode.Fit);
                overlays.Add(overlay);
            }

            return overlays;
        }

        #endregion Private methods

        #region Events handling

        /// <summary>
        /// Ignores non-overlay assets; other web pages leave category null, so no event is raised.
        /// </summary>
        private void OnAssetLoaded(AssetWebType type, AssetWebPage webPage)
        {
            if (type != AssetWebType.Overlay)
            {
                return;
            }

            IOverlayCategoryModel category = null;
            // This initial value is never reported, since OverlaysChanged fires only after a case
            // has set both variables.
            OverlayType overlayType = OverlayType.XMembership;
            switch (webPage)
            {
                case AssetWebPage.UserProfile:
                {
                    var directory = _fileSystem.DirectoryInfo.New(_purchasedOverlaysFolderPath);
                    category = DeserializePurchasedOverlays(directory);
                    overlayType = OverlayType.Purchased;
                    break;
                }

                case AssetWebPage.XMembershipProfile:
                {
                    var directory = _fileSystem.DirectoryInfo.New(_xMembershipOverlaysFolderPath);
                    category = DeserializeXMembershipOverlays(directory);
                    overlayType = OverlayType.XMembership;
                    break;
                }
            }
            if (category != null) OverlaysChanged?.Invoke(category, overlayType);
        }

        /// <summary>
        /// Unlike OnAssetLoaded, this path always reports the rebuilt purchased category for
        /// overlay assets, whatever page they came from.
        /// </summary>
        private void OnPurchasedAssetLoaded(AssetType type)
        {
            if (type == AssetType.Overlays)
            {
                var directory = _fileSystem.DirectoryInfo.New(_purchasedOverlaysFolderPath);
                var category = DeserializePurchasedOverlays(directory);
                OverlaysChanged?.Invoke(category, OverlayType.Purchased);
            }
        }

        /// <summary>
        /// Any user change rebuilds the X Membership category from the installed-assets list and
        /// reports it, whatever the new name is.
        /// </summary>
        private void OnUserChanged(string userName)
        {
            var directory = _fileSystem.DirectoryInfo.New(_xMembershipOverlaysFolderPath);
            var category = DeserializeXMembershipOverlays(directory);
            OverlaysChanged?.Invoke(category, OverlayType.XMembership);
        }

        #endregion Events handling
    }
}
