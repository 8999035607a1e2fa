/*
 * Turns filter descriptions into the models, view models and views that the editing panels show,
 * and builds edit views for history entries. A request starts from a filter DTO or a filter type
 * and passes through CreateFilterModel, which picks a model class by type, then SetItemsFactory,
 * which attaches an items factory supplied by the subclass, then CreateViewModel, which picks a
 * view model class by the model's type. Tools-tab views are cached per filter type and their view
 * models are registered with the instruments storage. History edits get a new
 * HistoryTabEditsManager bound to their edit model and are never cached. Tool types such as crop
 * or geometry skip the model step and get their view models from the view model locator or the
 * filter view factory.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using Common.Brush.ViewModels;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.ImageView;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Filters.Interfaces;
using Common.HorizonControl.ViewModels;
using Common.Infrastructure;
using Common.Infrastructure.Common.CrashLogging;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.LinearGradient.ViewModels;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Filters;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Filters;
using Luminar4.Filters.Factories;
using Luminar4.Filters.Models.Filters;
using Luminar4.Filters.Models.Filters.Sky;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels.Filters;
using Luminar5.Core.Edits;
using Prism.Events;
using Sentry;
using Unity;

namespace Luminar5.Core.Filters.Factories
{
    /// <summary>
    /// Serves both the overlay-model and the general filter factory contracts, so overlay models
    /// are built with the same dependencies as every other filter model. Subclasses decide only
    /// which items factory each model receives, through GetFilterItemsFactory.
    /// </summary>
    internal abstract class FiltersFactoryBase : IOverlayFilterFactory, IFiltersFactory
    {
        /// <summary>
        /// Services and shared settings view models taken from the constructor and passed on to
        /// whichever model or view model constructors need them. The factory itself calls only a
        /// few of them directly.
        /// </summary>
        private readonly IEffectsFactory _effectsFactory;
        private readonly IFilterViewFactory _filterViewFactory;
        private readonly IDispatcher _dispatcher;
        private readonly IPathsProvider _pathsProvider;
        private readonly PaintBrushSettingsViewModel _brushSettingsViewModel;
        private readonly RadialSettingsViewModel _radialSettingsViewModel;
        private readonly IDialogCreator _dialogCreator;
        private readonly INavigationManager _navigationManager;
        private readonly IFileSystem _fileSystem;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private readonly IImageOperationManager _imageOperationManager;
        private readonly IDescriptionInfoProvider _descriptionInfoProvider;
        private readonly IFeaturesDiscoverabilityHelper _featuresDiscoverabilityHelper;
        private readonly IFreemiumFeatureHelper _freemiumFeaturesHelper;
        private readonly IProcessingStatusReporter _processingStatusReporter;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IReadOnlyCollection<string> _autoDevelopParamList;
        private readonly IInstrumentCollapser _collapser;
        private readonly IFiltersDTOFactory _filtersDTOFactory;
        private readonly IViewModelsLocator _viewModelsLocator;
        private readonly LinearGradientSettingsViewModel _linearSettingsViewModel;
        private readonly HorizonSettingsViewModel _horizonSettingsViewModel;
        private readonly IPreviewLoader _previewLoader;
        private readonly IPathValidator _pathValidator;
        private readonly ICommonSettings _commonSettings;
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IInstrumentsStorage _instrumentsStorage;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;
        private readonly IEditsManager _editsManager;
        private readonly IMaskManager _maskManager;
        private readonly IMaskNavigator _maskNavigator;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRenderManager _renderManager;
        private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;
        private readonly IAssetsLoader _assetsLoader;
        private readonly IExtensionsManager _extensionsManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly SteplessHistoryManager _steplessHistoryManager;

        /// <summary>
        /// Holds one view per filter type for GetOrCreateView; ReplaceFilterView and Reset act on
        /// this same cache.
        /// </summary>
        private readonly FiltersViewCache _viewsCache = new FiltersViewCache();
        /// <summary>
        /// Created on first use by GetOrCreateSkyTextureStorage, so every sky replacement model
        /// from this factory shares one storage.
        /// </summary>
        private SkyReplacementTexturesStorage _skyTexturesStorage;
        /// <summary>
        /// Created on first use by GetOrCreateColorTransferTextureStorage and shared by every color
        /// transfer model from this factory.
        /// </summary>
        private BaseTexturesStorage _ctTexturesStorage;

        /// <summary>
        /// Takes every dependency the listed filter models and view models need, so the factory can
        /// build any of them without going back to the container. IOnlineUrls and
        /// freemiumFeatureHelper are accepted here, but only freemiumFeatureHelper is stored.
        /// </summary>
        protected FiltersFactoryBase(IEffectsFactory effectsFactory,
            IFilterViewFactory filterViewFactory,
            IDispatcher dispatcher,
            IPathsProvider pathsProvider,
            PaintBrushSettingsViewModel brushSettingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel,
            IDialogCreator dialogCreator,
            INavigationManager navigationManager,
            IInstrumentCollapser collapser,
            IOnlineUrls onlineUrls,
            IFiltersDTOFactory filtersDTOFactory,
            IViewModelsLocator viewModelsLocator,
            LinearGradientSettingsViewModel linearSettingsViewModel,
            IPreviewLoader previewLoader,
            IPathValidator pathValidator,
            ICommonSettings commonSettings,
            IDocumentStateReporter documentStateReporter,
            IRightPanelStateReporter rightPanelStateReporter,
            IInstrumentsStorage instrumentsStorage,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier,
            HorizonSettingsViewModel horizonSettingsViewModel,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IMaskNavigator maskNavigator,
            IEventAggregator eventAggregator,
            IRenderManager renderManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IAssetsLoader assetsLoader,
            IFileSystem fileSystem,
            IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker,
            IBrushHistoryManager brushHistoryManager,
            IImageOperationManager imageOperationManager,
            IDescriptionInfoProvider descriptionInfoProvider,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IProcessingStatusReporter processingStatusReporter,
            SteplessHistoryManager steplessHistoryManager,
            IApplicationInfo applicationInfo)
        {
            // Every stored dependency passes through OrThrowIfNull with its parameter name, so a
            // missing registration shows up when the factory is constructed rather than when some
            // filter is first opened.
            _steplessHistoryManager = steplessHistoryManager.OrThrowIfNull(nameof(steplessHistoryManager));
            _effectsFactory = effectsFactory.OrThrowIfNull(nameof(effectsFactory));
            _filterViewFactory = filterViewFactory.OrThrowIfNull(nameof(filterViewFactory));
            _dispatcher = dispatcher.OrThrowIfNull(nameof(dispatcher));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _brushSettingsViewModel = brushSettingsViewModel.OrThrowIfNull(nameof(brushSettingsViewModel));
            _radialSettingsViewModel = radialSettingsViewModel.OrThrowIfNull(nameof(radialSettingsViewModel));
            _dialogCreator = dialogCreator.OrThrowIfNull(nameof(dialogCreator));
            _navigationManager = navigationManager.OrThrowIfNull(nameof(navigationManager));
            _collapser = collapser.OrThrowIfNull(nameof(collapser));
            _filtersDTOFactory = filtersDTOFactory.OrThrowIfNull(nameof(filtersDTOFactory));
            _viewModelsLocator = viewModelsLocator.OrThrowIfNull(nameof(viewModelsLocator));
            _linearSettingsViewModel = linearSettingsViewModel.OrThrowIfNull(nameof(linearSettingsViewModel));
            _horizonSettingsViewModel = horizonSettingsViewModel.OrThrowIfNull(nameof(horizonSettingsViewModel));
            _previewLoader = previewLoader.OrThrowIfNull(nameof(previewLoader));
            _pathValidator = pathValidator.OrThrowIfNull(nameof(pathValidator));
            _commonSettings = commonSettings.OrThrowIfNull(nameof(commonSettings));
            _documentStateReporter = documentStateReporter.OrThrowIfNull(nameof(documentStateReporter));
            _rightPanelStateReporter = rightPanelStateReporter.OrThrowIfNull(nameof(rightPanelStateReporter));
            _instrumentsStorage = instrumentsStorage.OrThrowIfNull(nameof(instrumentsStorage));
            _toolsFiltersTabStateNotifier = toolsFiltersTabStateNotifier.OrThrowIfNull(nameof(toolsFiltersTabStateNotifier));
            _editsManager = editsManager.OrThrowIfNull(nameof(editsManager));
            _maskManager = maskManager.OrThrowIfNull(nameof(maskManager));
            _maskNavigator = maskNavigator.OrThrowIfNull(nameof(maskNavigator));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
            _renderManager = renderManager.OrThrowIfNull(nameof(renderManager));
            _fileSystem = fileSystem.OrThrowIfNull(nameof(fileSystem));
            _filtersAvailabilityProvider = filtersAvailabilityProvider.OrThrowIfNull(nameof(filtersAvailabilityProvider));
            _assetsLoader = assetsLoader.OrThrowIfNull(nameof(assetsLoader));
            _extensionsManager = extensionsManager.OrThrowIfNull(nameof(extensionsManager));
            _licenseChecker = licenseChecker.OrThrowIfNull(nameof(licenseChecker));
            _brushHistoryManager = brushHistoryManager.OrThrowIfNull(nameof(brushHistoryManager));
            _imageOperationManager = imageOperationManager.OrThrowIfNull(nameof(imageOperationManager));
            _descriptionInfoProvider = descriptionInfoProvider.OrThrowIfNull(nameof(descriptionInfoProvider));
            _featuresDiscoverabilityHelper = featuresDiscoverabilityHelper.OrThrowIfNull(nameof(featuresDiscoverabilityHelper));
            _freemiumFeaturesHelper = freemiumFeatureHelper.OrThrowIfNull(nameof(freemiumFeatureHelper));
            _processingStatusReporter = processingStatusReporter.OrThrowIfNull(nameof(processingStatusReporter));
            _applicationInfo = applicationInfo.OrThrowIfNull(nameof(applicationInfo));

            // Fetched once here and handed to each DevelopFilterViewModel, so every develop view
            // model gets the same list.
            _autoDevelopParamList = AutoDevelopParamsProvider.GetParamsList();
        }

        /// <summary>
        /// Set by Unity property injection after the constructor has run. It is read only when the
        /// Bokeh, DodgeBurn, MagicLight and WaterColor models are built, not during construction.
        /// </summary>
        [Dependency]
        public IBrushStateReporter BrushStateReporter { get; set; }

        /// <summary>
        /// Also property-injected after construction. It is read when edits managers and several
        /// filter models are built, so it is still unset while the constructor runs.
        /// </summary>
        [Dependency]
        public IImageComposerStorage ImageComposerStorage { get; set; }

        /// <summary>
        /// Builds a new view every time it is called; caching is handled by GetOrCreateView. Each
        /// view model it makes is passed to the instruments storage through TryAdd before the view
        /// is created.
        /// </summary>
        public IFilterView CreateView(IFilterDTO filter, bool isCopy = false)
        {
            switch (ToFilterType(filter))
            {
                // The two brush-style tools bypass the filter model path and get an erase/clone
                // tool view model from the filter view factory.
                case FilterType.FeatheringBrush:
                case FilterType.ParagonCloneStamp:
                {
                    // Each call creates its own ToolsTabEditsManager for these tools, while every
                    // other filter type shares the factory's injected edits manager.
                    var editsManager = new ToolsTabEditsManager(_filtersDTOFactory, ImageComposerStorage);
                    var vm = _filterViewFactory.CreateEraseCloneToolViewModel(ToFilterType(filter), _collapser, editsManager);
                    _instrumentsStorage.TryAdd(vm);
                    return _filterViewFactory.GetFilterView(vm, isCopy);
                }
            }

            // Any other type goes through the full model path. For example, a Vignette DTO becomes
            // a VignetteFilterModel, gets its items factory, and is wrapped in the default
            // FilterViewModel.
            var viewModel = CreateViewModel(filter, _editsManager);
            _instrumentsStorage.TryAdd(viewModel);
            return _filterViewFactory.GetFilterView(viewModel, isCopy);
        }

        /// <summary>
        /// Public entry point with no layer info. Only the Levels view model makes use of layer
        /// info, so a Levels filter built here receives null.
        /// </summary>
        public FilterViewModel CreateViewModel(IFilterDTO filter, IEditsManager editsManager)
        {
            return CreateViewModel(filter, editsManager, null);
        }

        /// <summary>
        /// Builds a view for one history entry. It is not cached and not added to the instruments
        /// storage, and it returns null when the entry's filter type cannot be turned into a filter
        /// DTO.
        /// </summary>
        public IEditFilterView CreateEdit(IEditModel editModel, LayerInfo? layerInfo)
        {
            var filterType = editModel.FilterType;

            // Geometry-style and brush-style tools have no filter DTO, so their edits go to
            // CreateToolEdit. For example, a Crop edit model gets a HistoryTabEditsManager and a
            // tool view model from the filter view factory.
            switch (filterType)
            {
                case FilterType.FeatheringBrush:
                case FilterType.ParagonCloneStamp:
                case FilterType.Crop:
                case FilterType.LensCorrection:
                case FilterType.Rotate:
                case FilterType.Geometry:
                    return CreateToolEdit(editModel);
            }

            // CreateFilter is expected to throw ArgumentException for a filter type it does not
            // know. Only that exception type is caught here; any other exception passes through to
            // the caller.
            IFilterDTO filterDto;
            try
            {
                filterDto = _filtersDTOFactory.CreateFilter(filterType);
            }
            catch (ArgumentException ex)
            {
                // Records the failure at warning level, tagged with the filter type name, so the
                // history panel can carry on instead of failing.
                SentryLogger.CaptureException(ex, ErrorType.Error, scope => 
                {
                    scope.Level = SentryLevel.Warning;
                    scope.SetTag("filter_type", filterType.ToString());
                });
                // Callers have to handle a null edit view for an unknown filter type.
                return null;
            }

            // The edits manager is bound to this edit model, so changes made in the edit view go
            // to that history entry rather than to the shared tools-tab manager.
            var editsManager = new HistoryTabEditsManager(_filtersDTOFactory, editModel, ImageComposerStorage);
            // Unlike the public CreateViewModel overload, this path forwards layerInfo, which
            // reaches the view model only for Levels.
            FilterViewModel vm = CreateViewModel(filterDto, editsManager, layerInfo);
            return _filterViewFactory.GetEditView(vm, editModel.IsRaw, editModel.Id);
        }

        /// <summary>
        /// Puts a view into the cache under its own filter type. A null view, or a view whose Data
        /// is null, is ignored.
        /// </summary>
        public void ReplaceFilterView(IFilterView view)
        {
            if (view?.Data != null)
            {
                _viewsCache.ReplaceFilterView(view.Data.FilterType, view);
            }
        }

        /// <summary>
        /// Delegates to the view cache's Reset. The texture storages and the instruments storage
        /// are not touched.
        /// </summary>
        public void Reset()
        {
            _viewsCache.Reset();
        }

        /// <summary>
        /// Hook for subclasses, called through SetItemsFactory for every filter model built here,
        /// including overlay models.
        /// </summary>
        protected abstract IFilterItemsFactory GetFilterItemsFactory(FilterModel filterModel);

        /// <summary>
        /// Virtual, so a subclass can change how DTO-based views are cached. The FilterType
        /// overload also routes its non-tool types through this method.
        /// </summary>
        public virtual IFilterView GetOrCreateView(IFilterDTO filter, bool isCopy = false)
        {
            var filterType = ToFilterType(filter);
            // The cache key is the type from ToFilterType, and CreateView runs only through the
            // factory delegate passed to GetOrAdd. When and whether it runs is decided by the
            // cache.
            return _viewsCache.GetOrAdd(filterType, () => CreateView(filter, isCopy), isCopy);
        }

        /// <summary>
        /// Entry point when only a filter type is known. Tool types are cached by type directly;
        /// every other type gets a fresh DTO first.
        /// </summary>
        public IFilterView GetOrCreateView(FilterType filterType, bool isCopy = false)
        {
            switch (filterType)
            {
                // These four types are treated as tools, and their views come from the view model
                // locator rather than from a filter DTO. LensCorrection here is a different member
                // from LensCorrections, which goes through the filter model path.
                case FilterType.Crop:
                case FilterType.Geometry:
                case FilterType.LensCorrection:
                case FilterType.Layers:
                {
                    // Uses the GetOrAdd overload that takes a factory of the filter type, with no
                    // isCopy argument.
                    return _viewsCache.GetOrAdd(filterType, CreateToolView);
                }
            }

            // A fresh DTO for the type is built on every call, even when the cache already holds a
            // view for it.
            IFilterDTO filter = _filtersDTOFactory.CreateFilter(filterType);
            return GetOrCreateView(filter, isCopy);
        }

        /// <summary>
        /// Tool view models come ready-made from the locator. They are registered in the
        /// instruments storage like filter view models before a view is made for them.
        /// </summary>
        private IFilterView CreateToolView(FilterType filterType)
        {
            IInstrument viewModel = _viewModelsLocator.GetInstrumentViewModel(filterType);
            _instrumentsStorage.TryAdd(viewModel);
            return _filterViewFactory.GetFilterView(viewModel);
        }

        /// <summary>
        /// Shared by CreateEdit for the six tool types. Each call gets its own history edits
        /// manager, so tool edits in history do not share state with each other.
        /// </summary>
        private IEditFilterView CreateToolEdit(IEditModel editModel)
        {
            var editsManager = new HistoryTabEditsManager(_filtersDTOFactory, editModel, ImageComposerStorage);
            var viewModel = _filterViewFactory.CreateToolViewModel(editModel, _collapser, editsManager);
            return _filterViewFactory.GetEditView(viewModel, editModel.IsRaw, editModel.Id);
        }

        /// <summary>
        /// Picks the model class by the DTO's filter type and passes each one only the dependencies
        /// its constructor takes. Any type not listed falls to the plain FilterModel. The
        /// editsManager argument decides where the model's changes are recorded: the shared manager
        /// for tools-tab views, or a per-entry manager for history edits.
        /// </summary>
        private FilterModel CreateFilterModel(IFilterDTO filter, IEditsManager editsManager)
        {
            switch (ToFilterType(filter))
            {
                case FilterType.AIStyles:
                    return new AIEnhanceFilterModel(filter, _effectsFactory, _dispatcher, editsManager, _maskManager,
                        ImageComposerStorage, _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider,
                        _freemiumFeaturesHelper);
                case FilterType.SplitToning:
                    return new SplitToningFilterModel(filter, _effectsFactory, editsManager, _maskManager,
                        _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
                // Overlay models are built by CreateOverlayFilterModel, which already sets their
                // items factory. The private CreateViewModel then sets it again, so
                // GetFilterItemsFactory runs twice for one overlay model.
                case FilterType.ClassicOverlay:
                case FilterType.ComplexOverlay:
                    return CreateOverlayFilterModel(filter);
                // Sky replacement models all receive the same lazily created texture storage.
                case FilterType.ReplaceSky:
                {
                    ISkyReplacementTexturesStorage texturesStorage = GetOrCreateSkyTextureStorage();
                    return new SkyReplacementFilterModel(filter, texturesStorage, _effectsFactory, _dispatcher, _pathsProvider, 
                        _dialogCreator, _previewLoader, _pathValidator, editsManager, _maskManager,
                        ImageComposerStorage, _filtersAvailabilityProvider, _assetsLoader, _extensionsManager, _fileSystem, 
                        _licenseChecker, _eventAggregator, _descriptionInfoProvider, _processingStatusReporter, _freemiumFeaturesHelper, _applicationInfo);
                }
                case FilterType.Vignette:
                    return new VignetteFilterModel(filter, _effectsFactory, editsManager, _maskManager, _filtersAvailabilityProvider, 
                        _eventAggregator, _imageOperationManager, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.LookupMapping:
                    return new LutMappingFilterModel(filter, _effectsFactory, _pathsProvider, _dialogCreator, _dispatcher, 
                        editsManager, _maskManager, _filtersAvailabilityProvider, _fileSystem, _extensionsManager, _assetsLoader, 
                        _licenseChecker, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper, _applicationInfo);
                case FilterType.SunRays:
                    return new SunRaysFilterModel(filter, _effectsFactory, editsManager, _maskManager, _filtersAvailabilityProvider, 
                        _eventAggregator, _imageOperationManager, _descriptionInfoProvider, _collapser, _freemiumFeaturesHelper);
                // The three portrait enhancer variants share one model class; the DTO passed in
                // tells them apart.
                case FilterType.BeautyEnhancerNatural:
                case FilterType.BeautyEnhancerControlled:
                case FilterType.BeautyEnhancerIntense:
                    return new PortraitEnhancerFilterModel(filter, _effectsFactory, _dispatcher, editsManager, _maskManager,
                        ImageComposerStorage, _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.SkinEnhancer:
                case FilterType.SkinEnhancer2:
                    return new SkinEnhancerFilterModel(filter, _effectsFactory, _dispatcher, editsManager, _maskManager,
                        ImageComposerStorage, _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.BodySlim:
                    return new SlimPeopleFilterModel(filter, _effectsFactory, editsManager, _maskManager, _filtersAvailabilityProvider, 
                        _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.Bokeh:
                    return new BokehFilterModel(filter, _effectsFactory, _brushSettingsViewModel, _dispatcher, BrushStateReporter,
                        editsManager, _maskManager, ImageComposerStorage, _filtersAvailabilityProvider, _eventAggregator, _brushHistoryManager, 
                        _descriptionInfoProvider, _freemiumFeaturesHelper);
                // LensCorrections, the plural member, is a filter here, unlike the LensCorrection
                // tool type that GetOrCreateView sends to the locator.
                case FilterType.LensCorrections:
                    return new LensGeometryFilterModel(filter, _effectsFactory, editsManager, _maskManager, _filtersAvailabilityProvider,
                        _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.DodgeBurn:
                    return new DodgeBurnFilterModel(filter, _effectsFactory, _brushSettingsViewModel, BrushStateReporter, editsManager,
                        _maskManager, _filtersAvailabilityProvider, _eventAggregator, _brushHistoryManager, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.RAW:
                    return new RAWFilterModel(filter, _effectsFactory, _dispatcher, editsManager, _maskManager,
                        ImageComposerStorage, _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.Develop:
                    return new DevelopFilterModel(filter, _effectsFactory, _dispatcher, editsManager, _maskManager,
                        ImageComposerStorage, _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.DenoiseAIFilter:
                    return new DenoiseAIFilterModel(filter, _effectsFactory, _dispatcher, editsManager, _maskManager, 
                        ImageComposerStorage, _renderManager, _navigationManager, _eventAggregator, _filtersAvailabilityProvider, 
                        _descriptionInfoProvider, _freemiumFeaturesHelper);
               case FilterType.DeblurAIFilter:
                    return new DeblurAIFilterModel(filter, _effectsFactory, editsManager, _maskManager, ImageComposerStorage, 
                        _navigationManager, _eventAggregator, _filtersAvailabilityProvider, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.MagicLight:
                    return new MagicLightsFilterModel(filter, _effectsFactory, editsManager, _maskManager, ImageComposerStorage,
                        _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _brushSettingsViewModel, BrushStateReporter, 
                        _brushHistoryManager, _navigationManager, _freemiumFeaturesHelper);
                case FilterType.GaussianBlur:
                    return new BlurFilterModel(filter, _effectsFactory, editsManager, _maskManager, _filtersAvailabilityProvider, 
                        _eventAggregator, _imageOperationManager, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.AIFaceDepth:
                    return new AIFaceDepthFilterModel(filter, _effectsFactory, editsManager, _maskManager, _filtersAvailabilityProvider, 
                        _eventAggregator, _descriptionInfoProvider, _pathsProvider, _dispatcher, _steplessHistoryManager,
                        _dialogCreator, _freemiumFeaturesHelper);
                case FilterType.NeonGlowNew:
                    return new NewNeonGlowFilterModel(filter, _effectsFactory, editsManager, _navigationManager, _maskManager,
                        _brushSettingsViewModel, _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, 
                        ImageComposerStorage, _freemiumFeaturesHelper);
                case FilterType.WaterColor:
                    return new WaterColorFilterModel(filter, _effectsFactory, ImageComposerStorage, _brushSettingsViewModel, _dispatcher, 
                        BrushStateReporter, editsManager, _maskManager, _filtersAvailabilityProvider, _eventAggregator, 
                        _brushHistoryManager, _descriptionInfoProvider, _freemiumFeaturesHelper);
                case FilterType.TwilightEnhancer:
					return new TwilightEnhancerFilterModel(filter, _effectsFactory, _dispatcher, editsManager, _maskManager, 
                        _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, ImageComposerStorage, _freemiumFeaturesHelper);
                // Color transfer models all receive the same lazily created texture storage, which
                // is separate from the sky storage.
                case FilterType.ColorTransfer:
                {
                    ITexturesStorage texturesStorage = GetOrCreateColorTransferTextureStorage();
                    return new ColorTransferFilterModel(filter, texturesStorage, _effectsFactory, _dispatcher, _pathsProvider,
                        _dialogCreator, _previewLoader, _pathValidator, editsManager, _maskManager, ImageComposerStorage, 
                        _filtersAvailabilityProvider, _extensionsManager, _fileSystem, _eventAggregator, _descriptionInfoProvider, 
                        _processingStatusReporter, _freemiumFeaturesHelper);
                }
                case FilterType.LightDepth:
                    return new LightDepthFilterModel(filter, _effectsFactory, editsManager, _maskManager, 
                        _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper, _processingStatusReporter);
                case FilterType.BokehNew:
                    return new NewBokehFilterModel(filter, _effectsFactory, editsManager, _maskManager, ImageComposerStorage,
                        _filtersAvailabilityProvider, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper, 
                        _processingStatusReporter);
                // Every filter type without a case of its own gets the generic model with the
                // common dependency set.
                default:
                    return new FilterModel(filter, _effectsFactory, editsManager, _maskManager, _filtersAvailabilityProvider, 
                        _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
            }
        }

        /// <summary>
        /// Builds a view model for a model that was created elsewhere. Passing null layer info
        /// matters only for Levels.
        /// </summary>
        public FilterViewModel CreateViewModel(FilterModel filterModel)
        {
            return CreateViewModel(filterModel, null);
        }

        /// <summary>
        /// Chooses the view model class from the model's FilterType, not from any DTO, so the model
        /// must already be built. Only the Levels case receives layerInfo; every other case ignores
        /// it.
        /// </summary>
        public FilterViewModel CreateViewModel(FilterModel filterModel, LayerInfo? layerInfo)
        {
            switch (filterModel.FilterType)
            {
                // Levels uses a view model that depends on layer information. For other types the
                // layer info passed in has no effect.
                case FilterType.Levels:
                {
                    return new LayerDependedFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, layerInfo, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                case FilterType.Develop:
                {
                    // The only view model that takes the auto-develop parameter list read once in
                    // the constructor.
                    return new DevelopFilterViewModel(filterModel, ImageComposerStorage, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _imageOperationManager, _toolsFiltersTabStateNotifier, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo, _extensionsManager, _dispatcher, _autoDevelopParamList);
                }
                case FilterType.RAW:
                {
                    return new RAWFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _toolsFiltersTabStateNotifier, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                case FilterType.DenoiseAIFilter:
                {
                    return new DenoiseAIFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _toolsFiltersTabStateNotifier, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo, _extensionsManager);
                }
                case FilterType.Bokeh:
                {
                    return new BokehFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _documentStateReporter, _rightPanelStateReporter, _toolsFiltersTabStateNotifier, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                case FilterType.DodgeBurn:
                {
                    return new DodgeAndBurnFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _documentStateReporter, _rightPanelStateReporter, _toolsFiltersTabStateNotifier, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                // Only ClassicOverlay gets the overlay view model. ComplexOverlay has no case
                // here, so its model is wrapped by the default FilterViewModel.
                case FilterType.ClassicOverlay:
                {
                    return new OverlayFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                case FilterType.DeblurAIFilter:
                {
                    return new DeblurAIFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo, _extensionsManager);
                }
                case FilterType.MagicLight:
                {
                    return new MagicLightFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _rightPanelStateReporter, _toolsFiltersTabStateNotifier, _eventAggregator, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo, _extensionsManager);
                }
                case FilterType.AIFaceDepth:
                {
                    return new AIFaceDepthFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _rightPanelStateReporter, _toolsFiltersTabStateNotifier, _eventAggregator, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                case FilterType.NeonGlowNew:
                {
                    return new NewNeonGlowFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _eventAggregator, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                case FilterType.WaterColor:
                {
                    return new WaterColorFilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _documentStateReporter, _rightPanelStateReporter, _toolsFiltersTabStateNotifier, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
                // Fallback for every other type, including all the model-only special cases such
                // as Vignette or SkinEnhancer.
                default:
                {
                    return new FilterViewModel(filterModel, _brushSettingsViewModel, _radialSettingsViewModel, _navigationManager, _collapser, _linearSettingsViewModel, _horizonSettingsViewModel, _maskNavigator, _commonSettings, _featuresDiscoverabilityHelper, _freemiumFeaturesHelper, _applicationInfo);
                }
            }
        }

        /// <summary>
        /// Public so overlay models can be requested on their own through the overlay factory
        /// contract. The returned model already has its items factory set.
        /// </summary>
        public OverlayFilterModel CreateOverlayFilterModel(IFilterDTO filter)
        {
            var filterModel = new OverlayFilterModel(filter, _effectsFactory, _pathsProvider, _commonSettings, _editsManager,
                _maskManager, _filtersAvailabilityProvider, _extensionsManager, _fileSystem, _eventAggregator, _descriptionInfoProvider, _freemiumFeaturesHelper);
            // The items factory is attached before the model is returned, so callers never see an
            // overlay model without one.
            SetItemsFactory(filterModel);
            return filterModel;
        }

        /// <summary>
        /// The ??= creates the storage only when the field is null, so the first sky replacement
        /// model fixes the instance that later ones reuse until the factory is dropped.
        /// </summary>
        private ISkyReplacementTexturesStorage GetOrCreateSkyTextureStorage()
        {
            return _skyTexturesStorage ??= new SkyReplacementTexturesStorage();
        }

        /// <summary>
        /// Works the same way as the sky storage, but with its own field, so the two texture sets
        /// never mix.
        /// </summary>
        private ITexturesStorage GetOrCreateColorTransferTextureStorage()
        {
            return _ctTexturesStorage ??= new BaseTexturesStorage();
        }

        /// <summary>
        /// Common route for CreateView, the public two-argument overload and CreateEdit. It keeps
        /// the order of model, then items factory, then view model.
        /// </summary>
        private FilterViewModel CreateViewModel(IFilterDTO filter, IEditsManager editsManager, LayerInfo? layerInfo)
        {
            var filterModel = CreateFilterModel(filter, editsManager);
            // Runs before the view model is created, so the model already has its items factory
            // when the view model constructor receives it.
            SetItemsFactory(filterModel);
            return CreateViewModel(filterModel, layerInfo);
        }

        /// <summary>
        /// A filter's kind from the name of its document filter, as the filter model reads it.
        /// </summary>
        protected static FilterType ToFilterType(IFilterDTO filter)
        {
            return filter.FilterType.ToFilterType();
        }

        /// <summary>
        /// Asks the subclass for a factory for this specific model and hands it to the model. The
        /// result is not checked before being set.
        /// </summary>
        private void SetItemsFactory(FilterModel filterModel)
        {
            IFilterItemsFactory factory = GetFilterItemsFactory(filterModel);
            filterModel.SetFilterItemsFactory(factory);
        }
    }
}
