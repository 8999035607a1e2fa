/*
 * Sky filter that replaces the sky with a chosen texture and shows a suggested skies list above
 * the texture list. GetFilterItems first lets TextureFilterModel build the textures view model,
 * which also sets _model. The suggested list is then built from that model and view model, so this
 * order matters. Suggestions are refreshed when sky assets finish loading (on the UI thread) and
 * when a sky is detected (on a background task). A texture change reapplies the sky effect's
 * Horizon parameter.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Storages.Files;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Enums;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Effects;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels.Textures;
using MiplWrapper;
using Prism.Events;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows;
using Common.Settings;

namespace Luminar4.Filters.Models.Filters.Sky
{
    public class SkyReplacementFilterModel : SkyFilterModel
    {
        #region Private fields

        /// <summary>
        /// Parameter and effect names that UpdateSliders uses to find the DTO to reapply.
        /// </summary>
        private const string ManualHorizonName = "Horizon";
        private const string SkyEffectName = "MIPLSkyReplacementEffect";
        private readonly IPathsProvider _pathsProvider;
        private readonly IDialogCreator _dialogCreator;
        private readonly IPreviewLoader _previewLoader;
        private readonly IPathValidator _pathValidator;
        private readonly IEditsManager _editsManager;
        private readonly ISkyReplacementTexturesStorage _storage;
        private readonly IProcessingStatusReporter _processingReporter;
        private readonly Common.Infrastructure.Interfaces.IApplicationInfo _applicationInfo;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IAssetsLoader _assetsLoader;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IFileSystem _fileSystem;
        private readonly ILicenseChecker _licenseChecker;

        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Set in GetTexturesViewModel and shared with the suggested items view model.
        /// </summary>
        private SkyReplacementTexturesModel _model;


        /// <summary>
        /// Replaced with a new instance on every GetFilterItems call.
        /// </summary>
        protected ViewModels.Textures.SuggestedSkyItemsViewModel SuggestedItemsViewModel { get; private set; }
        #endregion

        #region Ctor

        public SkyReplacementFilterModel(IFilterDTO filter, ISkyReplacementTexturesStorage storage, IEffectsFactory effectsFactory,
            IDispatcher dispatcher, IPathsProvider pathsProvider, IDialogCreator dialogCreator, IPreviewLoader previewLoader,
            IPathValidator pathValidator, IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage,
            IFiltersAvailabilityProvider filtersAvailabilityProvider, IAssetsLoader assetsLoader, IExtensionsManager extensionsManager,
            IFileSystem fileSystem, ILicenseChecker licenseChecker, IEventAggregator eventAggregator, 
            IDescriptionInfoProvider descriptionInfoProvider, IProcessingStatusReporter processingReporter, 
            IFreemiumFeatureHelper freemiumFeatureHelper, Common.Infrastructure.Interfaces.IApplicationInfo applicationInfo)
            : base(filter, effectsFactory, dispatcher, editsManager, maskManager, composerStorage, filtersAvailabilityProvider,
                  eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
        {
            _pathsProvider = pathsProvider;
            _dialogCreator = dialogCreator;
            _previewLoader = previewLoader;
            _pathValidator = pathValidator;
            _editsManager = editsManager;
            _composerStorage = composerStorage;
            _assetsLoader = assetsLoader;
            _extensionsManager = extensionsManager;
            _fileSystem = fileSystem;
            _licenseChecker = licenseChecker;
            _eventAggregator = eventAggregator;
            // Subscribed once at construction, so asset notifications arrive whether or not the
            // filter is expanded.
            _assetsLoader.AssetLoaded += OnAssetLoaded;
            _storage = storage;
            _processingReporter = processingReporter;
            _applicationInfo = applicationInfo;
        }

        #endregion

        #region Overrides of FilterModel

        /// <summary>
        /// The list is refreshed first; the base chain then subscribes to sky detection and to
        /// texture changes.
        /// </summary>
        public override void StartExpand()
        {
            RaiseCheckInitItems();
            TexturesViewModel?.UpdateModel();
            TexturesViewModel?.PreloadThumbnails();

            base.StartExpand();
        }

        #endregion

        #region Events handlers

        private void OnAssetLoaded(AssetWebType asssetType, AssetWebPage webPage)
        {
            // Only sky assets reported with no page trigger a refresh; Invoke runs it on the UI
            // thread and waits for it, passing true as the second argument.
            if (asssetType == AssetWebType.skies && webPage == AssetWebPage.noPage)
            {
                Application.Current.Dispatcher.Invoke(() => 
                    SuggestedItemsViewModel?.UpdateItemsForDocument(_composerStorage.CurrentImageComposer, true));
            }
        }

        protected override void OnHasSkyChanged(bool hasSky)
        {
            // Only a detected sky starts a refresh, and it runs on a thread-pool task; when no sky
            // is detected the suggestions are left as they are.
            if (hasSky)
            {
                Task.Run(() => SuggestedItemsViewModel?.UpdateItemsForDocument(_composerStorage.CurrentImageComposer));
            }
        }

        #endregion

        #region Overrides of FilterModel

        public override System.Collections.Generic.List<IFilterItem> GetFilterItems()
        {
            // The base call puts the textures view model at index 0 and sets _model; the insert
            // below pushes it to index 1, behind the suggested list.
            var items = base.GetFilterItems();

            SuggestedItemsViewModel = GetSuggestedSkyItemsViewModel();

            if (SuggestedItemsViewModel != null)
            {
                items.Insert(0, SuggestedItemsViewModel);
            }
            return items;
        }

        #endregion

        #region Overrides of TextureFilterModel

        protected override void OnTextureChanged(ResourceInfo resource)
        {
            UpdateSliders();
        }

        #endregion

        #region Overrides of TextureFilterModel

        protected override TexturesViewModel GetTexturesViewModel(ITextureDataModel datamodel)
        {
            // Each call makes a new resource provider, loader and model.
            var resourceProvider = new SkyReplacementResourcesProvider(_pathsProvider);
            var loader = new TextureLoader(_dialogCreator, resourceProvider, _pathValidator);
            _model = new SkyReplacementTexturesModel(datamodel, CommonSettings.Instance, resourceProvider, _editsManager, 
                _extensionsManager, _fileSystem);
            return new SkyReplacementTexturesViewModel(_model, _storage, loader, _previewLoader, 
                _assetsLoader, _licenseChecker, _eventAggregator, _processingReporter,  _applicationInfo);
        }

        #endregion

        #region Private methods

        private ViewModels.Textures.SuggestedSkyItemsViewModel GetSuggestedSkyItemsViewModel()
        {
            var resourceProvider = new SkyReplacementResourcesProvider(_pathsProvider);
            var loader = new TextureLoader(_dialogCreator, resourceProvider, _pathValidator);
            // The textures view model is passed through an as cast, so it arrives as null if it is
            // another type.
            return new ViewModels.Textures.SuggestedSkyItemsViewModel(_model, _storage, loader, 
                _assetsLoader, _previewLoader, Dispatcher, TexturesViewModel as SkyReplacementTexturesViewModel, 
                _eventAggregator, _processingReporter, _applicationInfo);
        }

        /// <summary>
        /// Reapplies the Horizon parameter of the sky replacement effect after a texture change.
        /// </summary>
        private void UpdateSliders()
        {
            var effect = GetEffectDTO(ManualHorizonName, SkyEffectName);

            UpdateEffect(effect);
        }


        #endregion
    }
}
