/*
 * Fills a Unity container with the application's service registrations. The constructor attaches
 * Unity's Diagnostic extension and keeps the container and an InjectionModelContext, and InitIOC
 * then maps each interface to its implementation. Most mappings use RegisterSingleton, which in
 * Unity builds one instance on first resolve and reuses it. The online URL provider and the Sentry
 * validator are transient. The context decides the two mappings at the end: which edit-panel
 * layout deserializer and which ICustDev class get registered. InitIOC has to run before anything
 * resolves these interfaces from the container.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Core.Interfaces.Loader;
using Common.Core.Interfaces.MachineLearning;
using Common.Core.Interfaces.Presets;
using Common.Core.Interfaces.Services;
using Common.Core.Models.History;
using Common.Files.PathAnalyzators;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ApplicationEnvironment.Analytics;
using Common.Infrastructure.ApplicationEnvironment.Interfaces;
using Common.Infrastructure.Common.CrashLogging;
using Common.Infrastructure.Consts;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.FileHandling;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Helpers.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Actions;
using Common.Infrastructure.Interfaces.ActiveDocumentGetter;
using Common.Infrastructure.Interfaces.FileConversionQueue;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Gamma;
using Common.Infrastructure.Interfaces.Loader;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Notifiers;
using Common.Infrastructure.Preprocessors.FilesPreprocessors;
using Common.Infrastructure.UI.Interfaces;
using Common.Infrastructure.UI.TaskbarProgress;
using Common.Infrastructure.ZWidget;
using Common.Layer.Managers;
using Common.Layer.Processors;
using Common.Mask.Extensions;
using Common.Mask.Interfaces;
using Common.Mask.Managers;
using Common.Mask.Models;
using Common.Mask.Parsers;
using Common.Preset.Interfaces;
using Common.PresetsList.Managers.Interfaces;
using Common.Settings.Application;
using Common.Settings.Application.Interfaces;
using Common.Support.SystemExtensions.SafeWriter.Interfaces;
using Common.Support.UndoManager.Models;
using Common.UI.Controls.ImageViewer.Interfaces;
using Common.UI.UserPresetsControl;
using Common.Web;
using Common.Web.Callers;
using Common.Web.Callers.GamificationService;
using Common.Web.ExtensionsShop;
using Common.Web.ExtensionsShop.Interfaces;
using Common.Web.Freemium;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Models;
using Common.Web.Versions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.DataManager;
using Luminar.DAM.Core.Interfaces.Fileds;
using Luminar.DAM.Core.Interfaces.Helpers;
using Luminar.DAM.Core.Interfaces.Loading;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.FileConversionQueue;
using Luminar.DAM.Infrastructure.Interfaces.Factories;
using Luminar.Filters.Edits;
using Luminar.Filters.Factories;
using Luminar.Filters.Helpers;
using Luminar.Filters.Helpers.FilterHashGenerator.Injection;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Interfaces.Factories;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Helpers;
using Luminar.Filters.Services.PreviewService;
using Luminar5.Core.CustDev;
using Luminar5.Core.Edits;
using Luminar5.Core.Effects.EffectsDescription;
using Luminar5.Core.Effects.EffectsDescription.DataModels;
using Luminar5.Core.Effects.EffectsDescription.Interfaces;
using Luminar5.Core.Effects.EffectsGroups;
using Luminar5.Core.Filters;
using Luminar5.Core.Filters.Factories;
using Luminar5.Core.Filters.Interfaces;
using Luminar5.Core.Layers;
using Luminar5.Core.LocalLibrary;
using Luminar5.Core.Loading;
using Luminar5.Core.Loading.Savers;
using Luminar5.Core.Loading.Savers.DAM;
using Luminar5.Core.Luminar5.CommonDialogs;
using Luminar5.Core.LuminarContainer;
using Luminar5.Core.Managers;
using Luminar5.Core.Migration;
using Luminar5.Core.Migration.Presets;
using Luminar5.Core.Migration.Syncs.History.Injection;
using Luminar5.Core.Migration.Syncs.History.Inmemory;
using Luminar5.Core.Migration.Syncs.Presets;
using Luminar5.Core.Models;
using Luminar5.Core.Models.FileConversionQueue;
using Luminar5.Core.Overlays;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Loaders;
using Luminar5.Core.Overlays.Notifiers;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.Core.Providers;
using Luminar5.Core.Settings;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.Core.Templates.Serializing;
using Luminar5.Core.Templates.SuggestedItems;
using Luminar5.Core.Templates.Storages;
using Luminar5.Core.Templates.UserTemplates;
using Unity;
using Unity.Extension;
using Common.Files.Core.Interfaces;
using Luminar5.Core.Filters.Models;
using Common.Files.Core.Managers;
using Common.UI.UserPresetsControl.IdleScreen;
using Common.Core.Interfaces.Analytics;
using Common.Core.Loader;

namespace Luminar5.Core.Models;

/// <summary>
/// Implements IInjectionModel purely by registering types. Its only state is the container it was
/// handed and the context that steers the conditional registrations.
/// </summary>
public class ChineseInjectionModel : IInjectionModel
{
    /// <summary>
    /// The caller's container, not a copy. Every registration InitIOC makes lands directly in it,
    /// so whoever passed it in sees the results.
    /// </summary>
    private readonly IUnityContainer _unityContainer;
    /// <summary>
    /// Read only at the end of InitIOC. IsPlugin and CurrentPlugin pick the layout deserializer,
    /// and IsCustDev picks the ICustDev implementation.
    /// </summary>
    private readonly InjectionModelContext _context;

    public ChineseInjectionModel(IUnityContainer unityContainer, InjectionModelContext context)
    {
        // Attached before any registration happens, so the extension's extra resolution checks
        // apply to everything InitIOC registers afterwards.
        unityContainer.AddExtension(new Diagnostic());
        _unityContainer = unityContainer;
        _context = context;
    }

    /// <summary>
    /// In Unity a later registration of the same interface replaces the earlier one, so order
    /// matters only when an interface repeats. In this method that happens only in the mutually
    /// exclusive branches at the end, so each interface ends up with one mapping.
    /// </summary>
    public void InitIOC()
    {
        // Singleton lifetime: Unity creates GenOptionsLoader the first time IGenOptionsLoader is
        // resolved and returns that same object afterwards. Its constructor dependencies are also
        // filled from this container.
        _unityContainer.RegisterSingleton<IGenOptionsLoader, GenOptionsLoader>();

        // RegisterType without a lifetime manager is transient, so every resolve of IOnlineUrls,
        // and of ISentryLoggerValidator below, builds a new instance.
        _unityContainer.RegisterType<IOnlineUrls, LuminarOnlineUrls>();
        _unityContainer.RegisterType<ISentryLoggerValidator, SentryLoggerValidator>();

        // RegisterSingletons is a helper that registers L5FiltersFactory under both
        // IFiltersFactory and IOverlayFilterFactory. The same two-interface pattern recurs below
        // for the resource images, notifiers, providers and overlays.
        _unityContainer.RegisterSingletons<IFiltersFactory, IOverlayFilterFactory, L5FiltersFactory>();

        // IApplicationInfo is bound to ChineseApplicationInfo here, not to L5ApplicationInfo.
        // Anything resolving application identity from this container therefore gets
        // ChineseApplicationInfo.
        _unityContainer.RegisterSingleton<IApplicationInfo, ChineseApplicationInfo>();

        _unityContainer.RegisterSingleton<IFiltersOrderProvider, L5FiltersOrderProvider>();
        _unityContainer.RegisterSingleton<IFiltersInfoProvider, L5FiltersInfoProvider>();

        _unityContainer.RegisterSingleton<IGroupPresetNamesCollection, TemplatesGroupNamesCollection>();
        

        _unityContainer.RegisterSingleton<ITemplatesManager, TemplatesManager>();

        _unityContainer.RegisterSingleton<ITemplatesDeserializer, TemplatesDeserializer>();
        _unityContainer.RegisterSingleton<ITemplateConfigDeserializer, TemplateConfigDeserializer>();

        _unityContainer.RegisterSingleton<IImageOperationManager, ImageOperationManager>();
        _unityContainer.RegisterSingleton<IHistoryNavigator, HistoryNavigator>();

        _unityContainer.RegisterSingletons<ITemplateResourceImagesProvider, ITemplateResourceImagesSaver, TemplateResourceImagesProvider>();
        _unityContainer.RegisterSingleton<ITemplateTypeResolver, TemplateTypeResolver>();
        
        _unityContainer.RegisterSingleton<INewTemplateModelFactory, NewTemplateModelFactory>();

        _unityContainer.RegisterSingleton<IDAMPanelsVisibilityManager, L5PanelsVisibilityManager>();
        // A closed generic registration: only ISuggestedItemsFinder<INewTemplateCollectionModel>
        // maps to SuggestedTemplateCollectionsFinder. Other type arguments of
        // ISuggestedItemsFinder get no mapping from this method.
        _unityContainer.RegisterSingleton<ISuggestedItemsFinder<INewTemplateCollectionModel>,  SuggestedTemplateCollectionsFinder>();
        _unityContainer.RegisterSingleton<IDAMStateSettings, L5StateSettings>();

        _unityContainer.RegisterSingletons<ITemplateNotifier, ITemplateReporter, TemplateNotifier>();
        
        _unityContainer.RegisterSingletons<ITemplatesProvider, ITemplatesCreator, TemplatesProvider>();
        _unityContainer.RegisterSingleton<ITemplateImageCreator, TemplateImageCreator>();

        _unityContainer.RegisterSingleton<ITemplateSaver, TemplateSaver>();

        _unityContainer.RegisterSingleton<IMigrator, L5Migrator>();

        
        _unityContainer.RegisterSingleton<INewTemplateStorage, NewTemplateStorage>();

        
        _unityContainer.RegisterSingleton<IPurchasedTemplatesLoader, UserCollectionPurchasedTemplatesLoader>();

        _unityContainer.RegisterSingleton<ITemplatesLoader, UserCollectionXMembershipTemplatesLoader>();

        _unityContainer.RegisterSingleton<IMarketplaceLoader, MarketplaceLoader>();

        _unityContainer.RegisterSingleton<IEffectsGroupsProvider, EffectsGroupsProvider>();

        _unityContainer.RegisterSingleton<IOfflineAnalytic, OfflineAnalytic>();


        _unityContainer.RegisterSingleton<IInstrumentsStorage, InstrumentsStorage>();

        _unityContainer.RegisterSingleton<IInstrumentExpander, InstrumentExpander>();

        _unityContainer.RegisterSingleton<IOverlaysDeserializer, OverlaysDeserializer>();
        _unityContainer.RegisterSingleton<IOverlaysLoader, OverlaysLoader>();

        _unityContainer.RegisterSingleton<ILuminarZipArchiveLoader, LuminarZipArchiveLoader>();

        _unityContainer.RegisterSingleton<IOverlaysManager, OverlaysManager>();
        _unityContainer.RegisterSingletons<IOverlaysFactory, IOverlaysStorage, OverlaysCreator>();



        _unityContainer.RegisterSingletons<IOverlaysNotifier, IOverlaysReporter, OverlaysNotifier>();

        _unityContainer.RegisterSingleton<IOverlaysCacheManager, OverlaysCacheManager>();

        _unityContainer.RegisterSingleton<IEditsManager, ToolsTabEditsManager>();

        _unityContainer.RegisterSingleton<ILayerManipulator, LayerManipulator>();
        
        // Named with its full namespace, so the SurveyWebClient from Luminar.DAM.Core.Managers is
        // the class bound to ISurveyWebClient.
        _unityContainer.RegisterSingleton<ISurveyWebClient, Luminar.DAM.Core.Managers.SurveyWebClient>();
        _unityContainer.RegisterSingleton<INewsScreenWebClient, NewsScreenWebClient>();

        _unityContainer.RegisterSingleton<IExtensionsShowWebClient, ExtensionsShopWebClient>();
        _unityContainer.RegisterSingleton<IFeedbackWebClient, FeedbackWebClient>();
        _unityContainer.RegisterSingleton<IWebPagesWebClient, WebPagesWebClient>();

        _unityContainer.RegisterSingleton<IExtensionsManager, ExtensionsManager>();
        _unityContainer.RegisterSingleton<IAssetsLoader, AssetsLoader>();
        _unityContainer.RegisterSingleton<IFreemiumLoader, FreemiumLoader>();

        _unityContainer.RegisterSingleton<IFiltersAvailabilityProvider, FiltersAvailabilityProvider>();

        _unityContainer.RegisterSingleton<IToolDescriptionProvider, ToolDescriptionProvider>();
        _unityContainer.RegisterSingleton<IDescriptionInfo, DescriptionInfo>();
        _unityContainer.RegisterSingleton<IToolDescriptionDeserializer, ToolDescriptionDeserializer>();
        _unityContainer.RegisterSingleton<IDescriptionInfoProvider, DescriptionInfoProvider>();

        _unityContainer.RegisterSingleton<IWindowService, WindowService>();

        // Both conditions must hold. For example, IsPlugin true with CurrentPlugin set to any
        // other plugin, or IsPlugin false, falls through to the standard
        // EditPanelLayoutDeserializer.
        if (_context.IsPlugin && _context.CurrentPlugin == PluginEnum.PhotoInstinct)
        {
            _unityContainer.RegisterSingleton<IEditPanelLayoutDeserializer, PluginEditPanelLayoutDeserializer>();
        }
        else
        {
            _unityContainer.RegisterSingleton<IEditPanelLayoutDeserializer, EditPanelLayoutDeserializer>();
        }

        // Exactly one ICustDev implementation is registered: CustDevBuild when IsCustDev is set,
        // NonCustDevBuild otherwise. Resolving ICustDev therefore always finds a mapping.
        if (_context.IsCustDev)
        {
            _unityContainer.RegisterSingleton<ICustDev, CustDevBuild>();
        } 
        else
        {
            _unityContainer.RegisterSingleton<ICustDev, NonCustDevBuild>();
        }
    }
}
