/*
 * Fills a Unity container with the application's services so that other code can get them by
 * interface. The constructor attaches Unity's diagnostic extension and keeps the container and the
 * injection context. InitIOC then maps each interface to its implementation, most of them as
 * singletons. A few implementations are put behind two interfaces at once. Two flags in the
 * context pick between alternative implementations for the edit panel layout deserializer and for
 * ICustDev. InitIOC has to run before anything resolves these interfaces, or those resolutions
 * fail.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.ImageProcessing.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.CrashLogging;
using Common.Infrastructure.Consts;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Interfaces.Models;
using Common.Settings.Application;
using Common.Web.ExtensionsShop;
using Common.Web.Freemium;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Models;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Services;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar5.Core.CustDev;
using Luminar5.Core.Effects.EffectsDescription;
using Luminar5.Core.Effects.EffectsDescription.DataModels;
using Luminar5.Core.Effects.EffectsGroups;
using Luminar5.Core.Edits;
using Luminar5.Core.Filters;
using Luminar5.Core.Filters.Factories;
using Luminar5.Core.GuidedTutorial;
using Luminar5.Core.Layers;
using Luminar5.Core.LuminarContainer;
using Luminar5.Core.Managers;
using Luminar5.Core.Migration;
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
using Luminar5.Core.Templates.Providers;
using Luminar5.Core.Templates.Serializing;
using Luminar5.Core.Templates.Storages;
using Luminar5.Core.Templates.SuggestedItems;
using Luminar5.Core.Templates.UserTemplates;
using Unity;
using Unity.Extension;

namespace Luminar5.Core.Models;

/// <summary>
/// Registration module for the application's core: it adds no instances itself and only describes
/// to Unity how each service is built.
/// </summary>
internal class L5InjectionModel : IInjectionModel
{
	/// <summary>
	/// Container that receives every registration; the constructor gets it from the caller and
	/// changes it there, so the caller's container holds the results.
	/// </summary>
	private readonly IUnityContainer _unityContainer;

	/// <summary>
	/// Run-time flags (plugin mode, which plugin, customer-development build) that decide which
	/// implementation some interfaces get.
	/// </summary>
	private readonly InjectionModelContext _context;

	/// <summary>
	/// Only stores its inputs and attaches the extension; no service is registered until InitIOC is
	/// called.
	/// </summary>
	public L5InjectionModel(IUnityContainer unityContainer, InjectionModelContext context)
	{
		// Unity's Diagnostic extension adds validation and more detailed messages when a
		// resolution fails, so broken registrations show up clearly.
		unityContainer.AddExtension(new Diagnostic());
		_unityContainer = unityContainer;
		_context = context;
	}

	/// <summary>
	/// Unity resolves lazily, so the order of these calls does not matter for dependencies between
	/// the classes. Registering the same interface twice would replace the earlier mapping, which
	/// is why each alternative below sits in an if/else branch.
	/// </summary>
	public void InitIOC()
	{
		_unityContainer.RegisterSingleton<IGenOptionsLoader, GenOptionsLoader>();
		// RegisterType without a lifetime is transient in Unity, so each resolution of IOnlineUrls
		// or ISentryLoggerValidator builds a new object, unlike the singletons around them.
		_unityContainer.RegisterType<IOnlineUrls, LuminarOnlineUrls>();
		_unityContainer.RegisterType<ISentryLoggerValidator, SentryLoggerValidator>();
		_unityContainer.RegisterSingleton<IApplicationInfo, L5ApplicationInfo>();
		// RegisterSingletons puts one implementation type behind two interfaces; the same call
		// shape is used for the template, overlay and layer pairs below.
		_unityContainer.RegisterSingletons<IFiltersFactory, IOverlayFilterFactory, L5FiltersFactory>();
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
		// The generic argument is part of the key, so only ISuggestedItemsFinder for
		// INewTemplateCollectionModel resolves here; other closed types of that interface have no
		// mapping in this method.
		_unityContainer.RegisterSingleton<ISuggestedItemsFinder<INewTemplateCollectionModel>, SuggestedTemplateCollectionsFinder>();
		_unityContainer.RegisterSingleton<IDAMStateSettings, L5StateSettings>();
		_unityContainer.RegisterSingletons<ITemplateNotifier, ITemplateReporter, TemplateNotifier>();
		_unityContainer.RegisterSingletons<ITemplatesProvider, ITemplatesCreator, TemplatesProvider>();
		_unityContainer.RegisterSingleton<ITemplateImageCreator, TemplateImageCreator>();
		_unityContainer.RegisterSingleton<ISelectedTemplateGetter, SelectedTemplateStorage>();
		_unityContainer.RegisterSingleton<ITemplateSaver, TemplateSaver>();
		_unityContainer.RegisterSingleton<IPresetsHandler, PresetsHandler>();
		_unityContainer.RegisterSingleton<IGuidedTutorialFeedbackActions, GuidedTutorialFeedbackActions>();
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
		// Both interfaces have the simple name ILayerManipulator, so one is written with its
		// global:: qualified name and the other through the Layers namespace to tell them apart.
		_unityContainer.RegisterSingletons<global::Common.Core.Interfaces.ILayerManipulator, Layers.ILayerManipulator, LayerManipulator>();
		_unityContainer.RegisterSingleton<ISurveyWebClient, SurveyWebClient>();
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
		_unityContainer.RegisterSingleton<ISurveyService, SurveyService>();
		// TokenProvider is registered as a concrete singleton so that the factory on the next line
		// can hand out that same object.
		_unityContainer.RegisterSingleton<TokenProvider>();
		// The factory resolves the concrete TokenProvider, so asking for IWebViewTokenProvider
		// returns the single TokenProvider instance and not a second copy. The factory has the
		// default transient lifetime, but it only passes that singleton on.
		_unityContainer.RegisterFactory<IWebViewTokenProvider>(c => c.Resolve<TokenProvider>());
		_unityContainer.RegisterSingleton<IWebViewTokenRefresher, WebViewTokenRefresher>();
		_unityContainer.RegisterSingleton<IEducationWebClient, EducationWebClient>();
		_unityContainer.RegisterSingleton<IReferralWebClient, ReferralWebClient>();
		_unityContainer.RegisterSingleton<IMembershipWebClient, MembershipWebClient>();
		_unityContainer.RegisterSingleton<IOrderPrintsWebClient, OrderPrintsWebClient>();
		// One order model, so the page reads the ids that the upload stored.
		_unityContainer.RegisterSingleton<Luminar.DAM.Core.Models.Export.OrderPrintModel>();
		// The plugin layout deserializer is used only when both conditions hold: running as a
		// plugin and that plugin being WindowsExplorer. Any other plugin, or a standalone run,
		// gets the standard deserializer.
		if (_context.IsPlugin && _context.CurrentPlugin == PluginEnum.WindowsExplorer)
		{
			_unityContainer.RegisterSingleton<IEditPanelLayoutDeserializer, PluginEditPanelLayoutDeserializer>();
		}
		else
		{
			_unityContainer.RegisterSingleton<IEditPanelLayoutDeserializer, EditPanelLayoutDeserializer>();
		}
		// IsCustDev selects the build variant behind ICustDev; exactly one of the two branches
		// runs, so the interface always has one mapping.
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
