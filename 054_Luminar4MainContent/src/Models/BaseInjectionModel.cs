/*
 * Builds the application's Unity dependency-injection container from an InjectionModelContext. The
 * constructor copies the shared services out of the context; InitIOC then runs the subclass's own
 * registrations, the plug-in or standalone variants, and two long chains of common mappings, in
 * that order. Because Unity keeps only the last mapping for a type and name, that order decides
 * which implementation wins. The private factory methods create instances only when something is
 * resolved: the paths provider chosen by IsPlugin, the image view, the application settings, and
 * an event mediator container that is built once and cached. Callers construct the model and then
 * call InitIOC once, before resolving anything.
 */
using System;
using System.IO.Abstractions;
using System.Windows;
using System.Windows.Media;
using Common.Brush.Models;
using Common.ColorSelection.Models;
using Common.Core;
using Common.Core.Civet;
using Common.Core.Containers.Models;
using Common.Core.Controllers;
using Common.Core.DataModels;
using Common.Core.Document;
using Common.Core.Effects;
using Common.Core.Helpers.PathValidation;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Crop;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.ImageView;
using Common.Core.Interfaces.Instruments;
using Common.Core.Interfaces.Managers;
using Common.Core.Interfaces.Plugins;
using Common.Core.Interfaces.Presets;
using Common.Core.Managers;
using Common.Core.MiplModels;
using Common.Core.Models;
using Common.Core.Models.Color;
using Common.Core.Models.Export;
using Common.Core.Models.Filters;
using Common.Core.Models.Image;
using Common.Core.Models.Image.Coefficients;
using Common.Core.Models.Presets;
using Common.Core.Models.Presets.Models.SizeModels;
using Common.Core.MSStore;
using Common.Core.Parsers;
using Common.Core.PluginSupport;
using Common.Core.PluginSupport.MenuItems;
using Common.Core.Presets;
using Common.Core.Processing.RenderSettings;
using Common.Core.Services;
using Common.Core.Storages;
using Common.Crop.Models;
using Common.Filters.Interfaces;
using Common.Files.FileSystem;
using Common.GLImageView.Factories;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Image;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Trace;
using Common.LoadImage.Models;
using Common.Luminosity.Models;
using Common.Native.Helpers;
using Common.Native.Models;
using Common.Plugin;
using Common.PresetsList.Models;
using Common.PresetsList.Models.Interfaces;
using Common.PresetsList.Models.PresetPreview.Cache;
using Common.RadialGradient.Models;
using Common.Settings;
using Common.Settings.Application;
using Common.Settings.FeaturesDiscoverability;
using Common.Settings.Helpers;
using Common.Settings.Hybrid;
using Common.Settings.SettingsProviders;
using Common.Settings.Trace;
using Common.SmartObjectBrush.Models;
using Common.UI;
using Common.UI.Comparers;
using Common.UI.Images;
using Common.Infrastructure.MenuItems;
using Common.UI.Videos;
using Common.Web.Helpers;
using Common.Web.Helpers.Hardware;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.WebBrowser.Helpers;
using Luminar.Core.Providers;
using Luminar.DAM.AppBase;
using Luminar.DAM.AppBase.Factories;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Analytics;
using Luminar.DAM.Core.Analytics.Events.Loggers;
using Luminar.DAM.Core.Constants;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Events.Loggers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.FiltersInfrastructure;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Images;
using Luminar.DAM.Core.Images.Base;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Core.BatchProcessing;
using Luminar.DAM.Core.Interfaces.Core.Exporting;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Interfaces.Printing;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.DAM.Core.Models.Preview;
using Luminar.DAM.Core.Models.Tutorial;
using Luminar.DAM.Core.Notifications;
using Luminar.DAM.Core.Processing.BatchProcessing;
using Luminar.DAM.Core.Processing.Exporting;
using Luminar.DAM.Core.Providers;
using Luminar.DAM.Core.Services;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Dialogs;
using Luminar.DAM.Dialogs.Printing;
using Luminar.DAM.Gallery.Helpers;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.MenuItems;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.DAM.Gallery.MenuItems.Image;
using Luminar.DAM.Gallery.MenuItems.Providers;
using Luminar.DAM.Gallery.MenuItems.Tutorial;
using Luminar.DAM.Gallery.MenuItems.Tutorial.Presentation;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Infrastructure;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.TopMenu.ViewModels;
using Luminar.PreviewImage.Models;
using Luminar.Filters.Models;
using Luminar.RightPanel.Filters;
using Luminar.UI.Dialogs;
using Luminar.UI.Dialogs.PopupMessages;
using Luminar.UI.Interfaces;
using Luminar.UI.Managers;
using Luminar.UI.Services;
using Luminar.UI.Managers.Batch;
using Luminar.UI.Models;
using Luminar.UI.MVC.Registrators;
using Luminar.UI.Plugin;
using Luminar4.Core;
using Common.Core.DTO;
using Luminar4.Core.Filters;
using Luminar4.Core.Presets;
using Luminar4.Filters.Factories;
using Luminar4.MainContent.Loggers;
using Luminar4.MainContent.Mediators;
using Luminar4.MainContent.MenuItems.Image;
using Luminar5.Core.Interfaces.Export;
using Luminar5.Core.Tutorial;
using Luminar5.EducationCenter.Services;
using Luminar5.EducationCenter.ViewModels;
using LuminarAI.EducationCenter;
using Luminar.GuidedTutorial.Services;
using Microsoft.Extensions.DependencyInjection;
using MiplWrapper;
using SharpGL.WPF;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;
using Application = Common.Core.Document.Application;
using IArgumentsProvider = Common.Settings.Application.IArgumentsProvider;
using IDispatcher = Common.Infrastructure.ApplicationEnvironment.IDispatcher;
using IEventAggregator = Prism.Events.IEventAggregator;
using FilesBlackListManager = Luminar.DAM.Core.Models.FilePathsModel;
using ImageReaderWrapper = Common.Core.MiplModels.CommonWrapper;
using FlipRotateImageManager = Luminar.DAM.Core.Managers.FlipRotateImageManager;

namespace Luminar4.MainContent.Models;

/// <summary>
/// Subclasses supply only the abstract InitIOC(IUnityContainer) and inherit all the shared
/// registrations below, including the split between plug-in and standalone types.
/// </summary>
public abstract class BaseInjectionModel : IInjectionModel
{
    /// <summary>
    /// Kept so that some values are read from the context when a service is resolved rather than at
    /// construction: the dispatcher, plug-in helper, arguments provider and debug settings.
    /// </summary>
    private readonly InjectionModelContext _context;
    /// <summary>
    /// Receives every registration, including those made by the subclass through the abstract
    /// InitIOC.
    /// </summary>
    private readonly IUnityContainer _container;

    /// <summary>
    /// Cache for GetEventMediatorContainer. It stays null until IEventMediatorContainer is first
    /// resolved, and every resolution after that returns the same object.
    /// </summary>
    private IEventMediatorContainer _eventMediatorContainer;
    /// <summary>
    /// Fixed at construction. It selects the plug-in implementations in InitPluginTypes and the
    /// plug-in paths provider in GetPathsProvider.
    /// </summary>
    protected readonly bool IsPlugin;
    /// <summary>
    /// Copied from the context for derived classes; nothing in this class reads it.
    /// </summary>
    protected readonly bool IsProfilePerformance;

    /// <summary>
    /// These references are taken from the context once, in the constructor. The IWindowHelper and
    /// IEventAggregator factories hand out these copies, so replacing the context's properties
    /// later would not reach the container.
    /// </summary>
    private readonly IWindowHelper _windowHelper;
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Returned by GetPathsProvider for the standalone application, and also used in the
    /// constructor to name the plug-in's data folder.
    /// </summary>
    private readonly IPathsProvider _pathsProvider;
    /// <summary>
    /// Built in the constructor even when IsPlugin is false, but GetPathsProvider returns it only
    /// for the plug-in.
    /// </summary>
    private readonly PluginPathsProvider _pluginPathsProvider;

    /// <summary>
    /// Hook for derived classes. It runs before every base registration, so a mapping it makes for
    /// a type that the base also registers (same name) is replaced by the base's later one.
    /// </summary>
    protected abstract void InitIOC(IUnityContainer container);

    /// <summary>
    /// The context is not checked for null. PathsProvider is dereferenced at once, so a context
    /// without one throws here, before any registration happens.
    /// </summary>
    protected BaseInjectionModel(InjectionModelContext context, IUnityContainer container)
    {
        _context = context;
        _container = container;

        _windowHelper = context.WindowHelper;
        _eventAggregator = context.EventAggregator;
        _pathsProvider = context.PathsProvider;
        // Builds the plug-in's provider from the host application's data folder name, giving both
        // providers a common folder name to derive paths from.
        _pluginPathsProvider = new PluginPathsProvider(_pathsProvider.GetApplicationDataFolderName());

        IsPlugin = context.IsPlugin;
        IsProfilePerformance = context.IsProfilePerformance;
    }

    /// <summary>
    /// Call once, after construction and before any Resolve. The factories registered here read
    /// fields set by the constructor, and the chains below depend on running in this order.
    /// </summary>
    public void InitIOC()
    {
        // Subclass registrations come first. Any of them that the chains below also map, such as
        // IImageFactory or IFileSystem, end up with the base's implementation.
        InitIOC(_container);
        // The plug-in or standalone variants go in after the subclass, so they override the
        // subclass for IDAMSettings, IPathValidator, ITutorialService and IIgnorePathsProvider.
        InitPluginTypes(_container);

        // RegisterSingleton gives one instance for this container, and RegisterType with no
        // lifetime gives a new instance on every resolution. The RegisterFactory lambdas run at
        // resolve time. The MainContainer-based ones (cache, catalog paths, node and DB managers)
        // therefore yield whatever MainContainer.Current holds at that moment, or null while it
        // has none. ICurrentInstrumentStorage resolves to the IInstrumentCollapser singleton, and
        // the "LuminarFInfo" name resolves to the default IFiltersInfo, so both share one object.
        // IExportDialog is cast from the IExportService instance and throws InvalidCastException
        // if that implementation does not implement it.
        _container
            .RegisterSingleton<IImageFactory, ImageFactory>()
            .RegisterType<IDialogCreator, DialogCreator>()
            .RegisterSingleton<IUpdateDialog, Common.Update.UpdateDialog>()
            .RegisterType<IPreRatingDialog, PreRatingDialog>()
            .RegisterType<IPrivacyDialog, PrivacyDialog>()
            .RegisterType<IDateIntervalFormatter, DateIntervalFormatter>()
            .RegisterSingleton<INavigationSynchronizer, NavigationSynchronizer>()
            .RegisterSingleton<IAccountNavigationSynchronizer, AccountNavigationSynchronizer>()
            .RegisterSingleton<IPrintModel, PrintModel>()
            .RegisterSingleton<DialogMediatorCommandManager>()
            .RegisterSingleton<IEffectsInfoParser, EffectsInfoParser>()
            .RegisterSingleton<IEffectsFactory, EffectsFactory>()
            .RegisterSingleton<IFiltersGroupFactory, FiltersGroupFactory<FiltersGroupDTO>>()
            .RegisterSingleton<IFiltersDTOFactory, FiltersDTOFactory>()
            .RegisterSingleton<IFilterOrderParser, FilterOrderParser>()
            .RegisterSingleton<IInstrumentCollapser, InstrumentCollapser>()
            .RegisterFactory<ICurrentInstrumentStorage>(c => c.Resolve<IInstrumentCollapser>())
            .RegisterSingleton<IPresetSerializer, PresetSerializer>()
            .RegisterSingleton<IPresetSaver, PresetSaver>()
            // The editor's command mediator container: the menus, shortcuts and bars reach its
            // command groups through CommandMediatorContainer.GetMediator.
            .RegisterSingleton<Luminar.Core.Containers.LuminarContainer>()
            .RegisterSingleton<ITaskManager, TaskManager>()
            .RegisterSingleton<Common.Core.Interfaces.History.IHistoryStepNamesProvider, HistoryStepNamesProvider>()
            .RegisterSingleton<ICommonCommandMediatorContainer, Luminar.Core.Logics.LuminarCommandMediatorContainer>()
            .RegisterSingleton<IMiplCoreMigrator, MiplMigrator>()
            .RegisterSingleton<INonAccessibleImageMenuItems, Luminar.DAM.Gallery.MenuItems.Image.NonAccessibleImageMenuItems>()
            .RegisterSingleton<TopMenuViewModel>()
            .RegisterSingleton<IShortcutsViewModelFactory, ShortcutsViewModelFactory>()
            .RegisterSingleton<FilterValuesSaver>()
            .RegisterSingleton<QuickCompareValueSaver>()
            .RegisterSingleton<IPreviewMemoryCache, PreviewMemoryCache>()
            .RegisterSingleton<IPreviewDiskCacheManager, DAMPreviewDiskCacheManager>()
            .RegisterSingleton<IPreviewGetter, PreviewGetter>()
            .RegisterSingleton<IWorkspacesList, EmptyWorkspacesList>()
            .RegisterSingleton<Common.Core.Interfaces.History.IHistoryStateLoader, Luminar4.Core.History.HistoryStateLoader>()
            .RegisterFactory<ICacheManager>(c => c.Resolve<MainContainer>().Current?.CacheManager)
            .RegisterFactory<IDAMCatalogPathsProvider>(c => c.Resolve<MainContainer>().Current?.CatalogPathsProvider)
            .RegisterFactory<INodeManager>(c => c.Resolve<MainContainer>().Current?.NodeManager)
            .RegisterFactory<IDBManager>(c => c.Resolve<MainContainer>().Current?.DBManager)
            .RegisterSingleton<IPlistInfoProvider, PlistInfoProvider>()
            .RegisterSingleton<IFilePathsModel, FilesBlackListManager>()
            .RegisterSingleton<IPreviewManager, PreviewManager>()
            .RegisterSingleton<IImageResourcesProvider, ImageResourcesProvider>()
            .RegisterSingleton<IFilterMenuItemsCollection, MultiFilterMenuItemsCollection>()
            .RegisterSingleton<FilterMenuItemsCreator, MultiFilterMenuItemsCreator>()
            .RegisterSingleton<ImportForQuickEditsManager>()
            .RegisterSingleton<ICloudImportManager, CloudImportManager>()
            .RegisterSingleton<ISearchManager, SearchManager>()
            .RegisterSingleton<GalleryManager>()
            .RegisterSingleton<MainContainer>()
            .RegisterSingleton<IAdjustmentManager, AdjustmentManager>()
            .RegisterSingleton<AttributesManager>()
            .RegisterSingleton<ICloudDownloadManager, CloudDownloadManager>()
            .RegisterSingleton<IPreviewImageModel, PreviewImageModel>()
            .RegisterSingleton<IImageMenuItemsProvider, ImageMenuItemsProvider>()
            .RegisterSingleton<IContextMenuItemsFactory, ContextMenuItemsFactory>()
            .RegisterSingleton<CatalogHelper>()
            .RegisterSingleton<CatalogOperationsManager>()

            .RegisterFactory<IDAMPathsProvider>(GetPathsProvider)
            .RegisterSingleton<ICatalogDialog, CatalogDialog>()
            .RegisterSingleton<ILockedToolsDialog, LockedToolsDialog>()
            .RegisterSingleton<IAccountManager, AccountManager>()
            .RegisterSingleton<IWebConfigurationManager, WebConfigurationManager>()
            .RegisterSingleton<ISpecialWebHelper, SpecialWebHelper>()
            .RegisterSingleton<IRawJpgPairManager, RawJpgPairManager>()
            .RegisterSingleton<ILostEditsManger, LostEditsManger>()
            .RegisterSingleton<AttributesManager>()
            .RegisterSingleton<IStateManager, StateManager>()
            .RegisterSingleton<ILockedToolsHelper, LockedToolsHelper>()
            .RegisterSingleton<Common.ImageProcessing.Base.ILockedPaidToolsHandler, Common.ImageProcessing.Base.LockedPaidToolsHandler>()
            .RegisterSingleton<IToolsLocker, ToolsLocker>()
            .RegisterSingleton<IProcessingStatusReporter, ProcessingStatusReporter>()
            .RegisterSingleton<ILongProcessingManager, LongProcessingManager>()
            .RegisterSingleton<IMSStoreHelper, MSStoreHelper>()
            .RegisterSingleton<IFlipRotateImageManager, FlipRotateImageManager>()
            .RegisterSingleton<IFlipRotateImageService, FlipRotateImageService>()
            .RegisterSingleton<IDBUpdateTracker, DBUpdateTracker>()
            .RegisterFactory<IEventMediatorContainer>(GetEventMediatorContainer)

            .RegisterObject<IArgumentsProvider>(_context.ArgsProvider)
            .RegisterType<IEffectParameterFactory, EffectParameterFactory>()
            .RegisterType<IResultFactory, ResultFactory>()
            .RegisterType<IConvertImageHelper, ConvertImageHelper>()
            .RegisterType<IPreviewReader, MiplPreviewReader>()
            .RegisterType<IExifLoader, ExifLoader>()
            .RegisterType<IImageReader, MiplImageReader>()
            .RegisterType<IImageReaderWrapper, ImageReaderWrapper>()
            .RegisterType<IMiplExifReader, MiplExifReader>()
            .RegisterType<IImageWriter, MiplImageWriter>()
            .RegisterType<IImageWriterWrapper, ImageWriterWrapper>()

            .RegisterType<ITextureLoader, TextureLoader>()
            .RegisterType<IPreviewLoader, PreviewLoader>()
            .RegisterType<IImageLoader, Common.Core.Models.Image.ImageLoader>()

            .RegisterType<IPointComparer, PointComparer>()

            .RegisterSingleton<OpenGLContext>()
            .RegisterFactory<IDispatcher>(_ => _context.Dispatcher)
            .RegisterFactory<IWindowHelper>(_ => _windowHelper)
            .RegisterFactory<IEventAggregator>(_ => _eventAggregator)
            .RegisterSingleton<IUIController, UIController>()
            .RegisterSingleton<IRenderManager, RenderManager>()
            .RegisterSingleton<IPanoramaRenderManager, PanoramaRenderManager>()
            .RegisterType<INumberGeneratorService, NumberGeneratorService>()

            .RegisterSingleton<IPresetsStorage, PresetsStorage>()
            .RegisterSingleton<IPresetLoader, PresetLoader>()
            .RegisterSingleton<IRuntimeInfoProvider, RuntimeInfoProvider>()
            .RegisterSingleton<IFiltersInfo, FiltersInfo>()
            .RegisterFactory<IPathsProvider>(GetPathsProvider)

            .RegisterObject<IDebugSettingsProvider>(_context.DebugSettings)
            .RegisterSingleton<IInstallerSettings, InstallerSettings>()
            .RegisterSingleton<IRestoreFromBackupDialog, RestoreFromBackupDialog>()

            .RegisterType<IHardwareConfiguration, Common.Web.Helpers.Hardware.HardwareConfiguration>()
            .RegisterSingleton<IPluginDialogCreator, PluginDialogCreator>()
            // The one plug-in manager, which the start initialised from the host's hand-over.
            .RegisterObject<IPluginManager>(PluginManager.Instance)

            .RegisterSingleton<ExportLockEditsModel>()
            .RegisterFactory<IPluginHelper>(_ => _context.PluginHelper)
            .RegisterFactory<IExportDialog>(c => (IExportDialog)c.Resolve<IExportService>())

            .RegisterSingleton<IImageSizeCalculator, ImageSizeCalculator>()
            .RegisterSingleton<IHardwareHelper, HardwareHelper>()
            .RegisterSingleton<EvderiaAPIHelper>()
            .RegisterSingleton<IImageSizeCoefficientCalculator, ImageSizeCoefficientCalculator>()
            .RegisterSingleton<CropImageModel>()
            // The crop's models take the layers manager, which works on a document where one is given.
            .RegisterSingleton<ILayersManager, Common.Core.Managers.Layers.LuminarLayersManager>()
            .RegisterType<IBindManager, Luminar.Core.Managers.BindManager>()
            .RegisterFactory<IFiltersInfo>("LuminarFInfo", c => c.Resolve<IFiltersInfo>())
            .RegisterFactory<ICommonSettings>(_ => CommonSettings.Instance, FactoryLifetime.Singleton)
            .RegisterSingleton<IFileSystem, FileSystem>()
            .RegisterSingleton<IArchiver, ZipArchiver>()
            .RegisterSingleton<INavigationManager, NavigationManager>()
            .RegisterSingleton<IAccountNavigationManager, AccountNavigationManager>()
            .RegisterFactory<IAppSettings>(GetAppSettings)
            .RegisterSingleton<IPreviewImageFactory, PreviewImageFactory>()
            .RegisterSingleton<IHistogramManager, HistogramManager>()
            .RegisterSingleton<IAnalyticsLogger, AnalyticsLogger>()
            .RegisterSingleton<IOperationManager, OperationManager>()
            .RegisterSingleton<ILocalOperationManager , LocalOperationManager>()
            .RegisterSingleton<FiltersPreviewCollection>()
            .RegisterSingleton<INewPresetItemModelFactory, NewPresetItemModelFactory>()
            .RegisterSingleton<PreviewPresetSizeModel>()
            .RegisterSingleton<SinglePreviewPresetModel>()
            .RegisterSingleton<IPluginSaver, PluginSaver>()
            .RegisterSingleton<DeviceNotificationListener>()
            .RegisterSingleton<DevicePowerNotificationListener>()
            .RegisterSingletons<IDocumentStateWriter, IDocumentStateReporter, DocumentStateSynchronizer>()
            .RegisterSingleton<DAMLoader>()
            .RegisterType<IOperationFactory, DAMRevertibleOperationFactory>()
            
            .RegisterSingleton<Common.Brush.ViewModels.PaintBrushSettingsViewModel>()
            .RegisterSingleton<Common.SmartObjectBrush.ViewModels.SmartObjectMaskingSettingsViewModel>()
            .RegisterSingleton<Common.RadialGradient.ViewModels.RadialSettingsViewModel>()
            .RegisterSingleton<Common.LinearGradient.ViewModels.LinearGradientSettingsViewModel>()
            .RegisterSingleton<Common.Luminosity.ViewModels.LuminositySettingsViewModel>()
            .RegisterSingleton<Common.ColorSelection.ViewModels.ColorSelectionSettingsViewModel>()
            .RegisterSingleton<Common.HorizonControl.ViewModels.HorizonSettingsViewModel>()
            .RegisterSingleton<Common.LinearGradient.Models.LinearGradientModel>()
            .RegisterSingleton<Common.RadialGradient.Models.RadialGradientModel>()
            .RegisterSingleton<Common.MaskActions.Models.MaskActionsModel>()
            .RegisterSingleton<Common.Animation.Models.MaskingAnimationModel>()
            .RegisterSingleton<Common.Animation.Models.AnimationModel>()
            .RegisterSingleton<Common.HorizonControl.Models.HorizonModel>()
            
            .RegisterSingleton<IGenerativeRenderManager, GenerativeRenderManager>()
            .RegisterSingleton<Luminar.DAM.Core.Interfaces.IGenerativeProcessorCreator, Luminar5.Core.ImageProcessing.GenerativeProcessorCreator>()
            .RegisterSingleton<Luminar.DAM.Core.Interfaces.IPanoramaComposerStorage, Luminar5.Core.ImageProcessing.PanoramaComposerStorage>()
            .RegisterSingleton<Luminar.DAM.Core.Interfaces.IGenerativeProcessorCreator, Luminar5.Core.ImageProcessing.GenerativeProcessorCreator>()
            ;

        // Registered apart from the chains so that an InjectionProperty can be attached. Every
        // transient EraseSettingsHelper has its ImageInpaintMethod property set to Sorcerer after
        // construction.
        _container.RegisterType<IEraseSettings, EraseSettingsHelper>(
            new InjectionProperty(nameof(EraseSettingsHelper.ImageInpaintMethod), ImageInpaintMethodEnum.Sorcerer));

        // This second chain runs last, so wherever it maps a type that the first chain already
        // mapped, this mapping is kept. IImageWriterWrapper, which the first chain registers as
        // transient, ends up as a singleton here. The IHttpClientFactory lambda builds a separate
        // Microsoft.Extensions service provider that holds only AddHttpClient. With
        // FactoryLifetime.Singleton it runs once, so every consumer shares one client factory.
        _container
            .RegisterSingleton<IPaintBrushModel, BrushModel>()
            .RegisterSingleton<IRadialModel, RadialGradientModel>()
            .RegisterSingleton<ILuminosityModel, LuminosityModel>()
            .RegisterSingleton<IColorSelectionModel, ColorSelectionModel>()
            .RegisterSingleton<ISmartObjectMaskingModel, SmartObjectMaskingModel>()
            .RegisterSingleton<ISingleImageViewFactory, SingleImageViewFactory>()
            .RegisterFactory<IImageView>(GetImageView)
            .RegisterSingleton<INewPresetItemModelFactory, NewPresetItemModelFactory>()
            .RegisterSingleton<IPresetPreviewManager, PresetPreviewManager>()
            .RegisterSingleton<IAiAssistantPresetPreviewManager, AiAssistantPresetPreviewManager>()
            .RegisterSingleton<ICefHelper, CefHelper>()
            .RegisterSingleton<IInternetConnectionMonitor, InternetConnectionMonitor>()
            .RegisterSingleton<ElementStepFactory>()
            .RegisterSingleton<IScenarioLoaderService, ScenarioLoader>()
            .RegisterSingleton<ITutorialNavigator, TutorialNavigator>()
            .RegisterFactory<System.Net.Http.IHttpClientFactory>(_ => new ServiceCollection().AddHttpClient().BuildServiceProvider()
                .GetRequiredService<System.Net.Http.IHttpClientFactory>(), FactoryLifetime.Singleton)
            .RegisterSingleton<IGuidedTutorialLoader, GuidedTutorialLoader>()
            .RegisterSingleton<IGuidedTutorialStateService, GuidedTutorialStateService>()
            .RegisterSingleton<IGuidedTutorialResourceDownloader, GuidedTutorialResourceDownloader>()
            .RegisterSingleton<IGuidedTutorialLauncher, GuidedTutorialLauncher>()
            .RegisterSingleton<IQuestionnaireAnswersService, QuestionnaireAnswersService>()
            .RegisterSingleton<Common.Infrastructure.Interfaces.Models.ILeftPanelNavigationModel, Luminar.DAM.Core.Navigation.LeftPanelNavigationModel>()
            .RegisterSingleton<ILeftPanelToggleService, Luminar.DAM.Core.Navigation.LeftPanelToggleService>()
            .RegisterSingleton<IMaskManager, MaskManager>()
            .RegisterSingleton<IBrushManager, BaseBrushManager>()
            .RegisterSingleton<IBrushHistoryManager, BrushHistoryManager>()
            .RegisterSingleton<CloneHistoryManager>()
            .RegisterSingleton<EraseHistoryManager>()
            .RegisterSingleton<SteplessHistoryManager>()
            .RegisterSingleton<CropHistoryManager>()
            .RegisterSingleton<LuminosityHistoryManager>()
            .RegisterSingleton<ColorMaskHistoryManager>()
            .RegisterSingleton<PanoramaModel>()
            .RegisterSingleton<ILicenseChecker, LicenseChecker>()
            .RegisterSingleton<IGenerativeApi, GenerativeApiClient>()
            .RegisterSingleton<GenEraseHistoryManager>()
            .RegisterSingleton<GenExpandHistoryManager>()
            .RegisterSingleton<IAdjustmentStatesReporter, AdjustmentStatesReporter>()
            .RegisterSingleton<IFeaturesDiscoverabilityHelper, FeaturesDiscoverabilityHelper>()
            .RegisterSingleton<ILegacyFiltersHelper, LegacyFiltersHelper>()
            .RegisterSingleton<IFreemiumFeatureHelper, FreemiumFeatureHelper>()
            .RegisterSingleton<IAnalyticsHelper, AnalyticsHelper>()
            .RegisterSingleton<ICloudApi, CloudApiClient>()
            .RegisterSingleton<IPortfolioApi, PortfolioApiClient>()
            .RegisterSingleton<IWebPagesManager, WebPagesManager>()
            .RegisterSingleton<CloudSyncService>()
            .RegisterSingleton<PortfolioSyncService>()
            .RegisterSingleton<PortfolioManager>()
            .RegisterSingleton<ExportImageService>()
            .RegisterSingleton<IImageWriterWrapper, ImageWriterWrapper>()
            .RegisterSingleton<IWatermarkService, WatermarkService>()
            .RegisterSingleton<ISignatureImagesService, SignatureImagesService>()
            .RegisterSingleton<IExportService, ExportService>()
            .RegisterSingleton<IPrinterService, PrinterService>()
            ;
    }

    /// <summary>
    /// Factory behind IImageView. It delegates every resolution to the singleton
    /// ISingleImageViewFactory, so what a consumer receives depends on GetSingleImageView rather
    /// than on a lifetime set here.
    /// </summary>
    private IImageView GetImageView(IUnityContainer container)
    {
        return container.Resolve<ISingleImageViewFactory>().GetSingleImageView();
    }

    /// <summary>
    /// Registers the four services whose implementations differ between the plug-in and the
    /// standalone application, each as a singleton. InitIOC calls it after the subclass hook.
    /// Calling it again would simply re-map the same four types.
    /// </summary>
    protected void InitPluginTypes(IUnityContainer container)
    {
        // IsPlugin is fixed in the constructor, so one container always gets a single consistent
        // set: all plug-in types or all standalone ones.
        if (IsPlugin)
        {
            // Plug-in build: settings, path validation, tutorials and ignored paths use the
            // Plugin* implementations.
            container
                .RegisterSingleton<IDAMSettings, PluginDAMSettings>()
                .RegisterSingleton<IPathValidator, PluginPathValidator>()
                .RegisterSingleton<ITutorialService, PluginTutorialService>()
                .RegisterSingleton<IIgnorePathsProvider, PluginIgnorePathProvider>();
        }
        else
        {
            // Standalone build: the same four interfaces map to the ordinary implementations.
            container
                .RegisterSingleton<IDAMSettings, DAMSettings>()
                .RegisterSingleton<IPathValidator, PathValidator>()
                .RegisterSingleton<ITutorialService, TutorialService>()
                .RegisterSingleton<IIgnorePathsProvider, IgnorePathsProvider>();
        }
    }

    /// <summary>
    /// Used as the factory for both IDAMPathsProvider and IPathsProvider. Each resolution returns
    /// one of the two providers held in fields, so every consumer shares the same instance.
    /// </summary>
    protected IPathsProvider GetPathsProvider(IUnityContainer container)
    {
        // Example: when the context sets IsPlugin to true, both interfaces resolve to the
        // PluginPathsProvider built from the application data folder name. Otherwise they resolve
        // to the context's own provider.
        return IsPlugin ? _pluginPathsProvider : _pathsProvider;
    }

    /// <summary>
    /// Lazily creates the event mediator container and caches it in a field, so one instance exists
    /// per model no matter how many times the interface is resolved.
    /// </summary>
    private IEventMediatorContainer GetEventMediatorContainer(IUnityContainer container)
    {
        // Every call after the first returns here, so the event groups below are registered only
        // once.
        if (_eventMediatorContainer != null)
            return _eventMediatorContainer;

        // The container is filled completely before it is stored in the field, so a cached value
        // always carries all three groups.
        var eventMediatorContainer = new EventMediatorContainer();
        // Each group is keyed by its own type. Consumers that look a group up by type get these
        // instances: image model, RAW and JPG pair, and gallery events.
        eventMediatorContainer.RegisterEventGroup(typeof(ImageModelEventsGroup), new ImageModelEventsGroup());
        eventMediatorContainer.RegisterEventGroup(typeof(RawJpgPairEventsGroup), new RawJpgPairEventsGroup());
        eventMediatorContainer.RegisterEventGroup(typeof(GalleryEventsGroup), new GalleryEventsGroup());
        
        // Stored only after registration, so a failed group registration leaves the cache null and
        // the next resolution tries again.
        _eventMediatorContainer = eventMediatorContainer;

        return _eventMediatorContainer;
    }

    /// <summary>
    /// Factory for IAppSettings. Each call builds a new AppSettings around a new
    /// ProcessingSettings, and nothing here caches the result.
    /// </summary>
    private IAppSettings GetAppSettings(IUnityContainer container)
    {
        // Two colours and two file extensions are passed by position to ProcessingSettings.
        // Color.FromRgb(33, 33, 33) and Color.FromRgb(69, 69, 69) are opaque dark greys.
        var processingSettings = new ProcessingSettings(Color.FromRgb(33, 33, 33), ".lmp", ".mplumpack", Color.FromRgb(69, 69, 69));

        // The object initializer sets the editor flags on each new instance: no RAW develop during
        // image loading, an extended right-panel navigation, background selection switched off,
        // and an application icon.
        var appSettings = new AppSettings(processingSettings)
        {
            IsRawDevelopApplyInLoadImage = false,
            IsRightPanelNavigationExtended = true,
            IsBackgroundSelectionDisabled = true,
            AppIconUri = new Uri("pack://application:,,,/luminar_icon.ico")
        };

        // The settings are returned to the resolving consumer. Because a new object is built on
        // every call, changing one consumer's instance does not affect another consumer's copy.
        return appSettings;
    }
}
