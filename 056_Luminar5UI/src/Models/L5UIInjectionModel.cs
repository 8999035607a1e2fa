/*
 * Registers this app's UI services, view models, navigators and factories in a Unity container.
 * Nearly every registration is a singleton, so every resolve gets one shared instance per
 * container. Calls to RegisterSingletons name two interfaces and one implementing type, so one
 * class serves both roles. The context's IsPlugin flag decides the panorama view association and
 * whether the migration dialogs are registered at all.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Settings.Application;
using Common.UI.Controls;
using Common.UI.Interfaces;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.AiAssistant.Templates;
using Luminar.DAM.AiAssistant.ViewModels;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.DAM.TopMenu.ViewModels;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.BottomPanel;
using Luminar4.MainContent.Models;
using Luminar4.MainContent.Converters;
using Luminar4.MainContent.Migration;
using Luminar5.Core.ImageProcessing;
using Luminar5.Core.Overlays.Dialogs;
using Luminar5.Core.Overlays.Menu;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Interfaces;
using Luminar5.UI.Converters;
using Luminar5.UI.Dialogs.Overlays;
using Luminar5.UI.Dialogs.Templates;
using Luminar5.UI.Helpers;
using Luminar5.UI.MenuItems.Image;
using Luminar5.UI.Migration;
using Luminar5.UI.Models.Factories;
using Luminar5.UI.Models.Modes;
using Luminar5.UI.Models.Modes.CloneStamp;
using Luminar5.UI.Models.Modes.Erase;
using Luminar5.UI.Models.Modes.Panorama;
using Luminar5.UI.Models.Navigation;
using Luminar5.UI.Models.Panorama.HDRPanorama;
using Luminar5.UI.Models.TopToolbar;
using Luminar5.UI.Models.Tutorial;
using Luminar5.UI.RightPanel;
using Luminar5.UI.RightPanel.Templates;
using Luminar5.UI.ViewModels;
using Luminar5.UI.ViewModels.Locators;
using Luminar5.UI.ViewModels.RightPanel.Masking;
using Luminar5.UI.ViewModels.RightPanel.Overlays;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Tabs;
using Luminar5.UI.ViewModels.RightPanel.Tabs.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.TopMenu;
using Luminar5.UI.ViewModels.TopToolBar;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Picker;
using Common.Web.Cloud;
using Common.Web.Cloud.Interfaces;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Tabs;
using Unity;

namespace Luminar5.UI.Models
{
  /// <summary>
  /// Unity registration module for the app's UI layer. Its only behaviour is the InitIOC override.
  /// </summary>
  public class L5UIInjectionModel : BaseInjectionModel
  {
    /// <summary>
    /// Kept because InitIOC reads IsPlugin to choose between the plugin and standalone
    /// registrations.
    /// </summary>
    private readonly InjectionModelContext _context;

    public L5UIInjectionModel(InjectionModelContext context, IUnityContainer container)
      : base(context, container)
    {
      _context = context;
    }

    /// <summary>
    /// Order matters only where a type is registered twice. In Unity a later registration of the
    /// same type and name replaces the earlier mapping.
    /// </summary>
    protected override void InitIOC(IUnityContainer container)
    {
      container.RegisterSingleton<IFiltersTabsFactory, L5FiltersTabsFactory>();
      container.RegisterSingleton<IFiltersTabsFactory, L5FiltersTabsFactory>();
      // The type name is fully qualified, which keeps it apart from any same-named type in the
      // imported namespaces.
      container.RegisterSingleton<IFilterViewFactory, Luminar5.UI.RightPanel.Filters.L5FilterViewFactory>();

      // PanoramaNavigationViewModel takes IPanoramaNavigationService in its constructor. Because
      // this registration is a singleton, every panorama screen shares one navigation service.
      container.RegisterSingleton<IPanoramaNavigationService, PanoramaNavigationService>();
      container.RegisterSingleton<IHdrMergeNavigationService, HdrMergeNavigationService>();
      container.RegisterSingleton<IPluginExtensionNavigation, PluginExtensionNavigation>();
      container.RegisterSingleton<IPanoramaPluginAdapter, PanoramaPluginAdapter>();

      // L5RightPanelNavigationModel is both the right-panel navigation model and its state
      // reporter, so one object supplies the views and reports the panel state.
      container.RegisterSingletons<IRightPanelNavigationModel, IRightPanelStateReporter, L5RightPanelNavigationModel>();

      // The layers panel uses LeftPanelNavigationModel, which returns the left-panel view only for
      // the Develop mode.
      container
        .RegisterSingleton<ILayersPanelNavigationModel, LeftPanelNavigationModel>();

      container.RegisterSingleton<ITopBarButtonsStateManager, L5TopBarButtonsStateManager>();

      container.RegisterSingleton<ISettingsButtonsStateManager, SettingsBarStateManager>();

      container.RegisterSingletons<IToolsFiltersTabStateReporter, IToolsFiltersTabStateNotifier, ToolsFiltersTabStateReporter>();

      // A concrete type is registered as a singleton with no interface, so anything asking for
      // L5NavigationFactory gets one shared instance.
      container.RegisterSingleton<L5NavigationFactory>();

      container.RegisterSingleton<IPanelsVisibilitySettings, L5PanelsVisibilitySettings>();

      container.RegisterSingleton<IViewModelsLocator, L5ViewModelsLocator>();

      container.RegisterSingleton<ITopToolbarViewModel, TopToolbarViewModel>();
      // One reporter: the cloud sync reports the storage's size through it, the toolbar's cloud
      // popup hears it.
      container.RegisterSingletons<ICloudSizeReporter, ICloudSizeNotifier, CloudSizeReporter>();

      container.RegisterSingleton<IAiAssistantViewModel, AiAssistantViewModel>();

      container.RegisterSingleton<IAssistantTemplateSelectionManager, AssistantTemplateSelectionManager>();

      // ImageSettingsViewModel answers both the toolbar and the compare-settings interfaces.
      container.RegisterSingletons<IToolBarViewModel, ICompareSettingsViewModel, ImageSettingsViewModel>();

      container.RegisterSingleton<ITemplatesTabNavigator, TemplatesTabNavigator>();
      container.RegisterSingleton<ITemplatesNavigator, TemplatesNavigator>();
      container.RegisterSingleton<ITemplatesViewModelsFactory, TemplatesViewModelsFactory>();
      container.RegisterSingleton<ITemplateCollectionTabFactory, TemplateCollectionTabFactory>();
      container.RegisterSingleton<ITemplatesButtonsFactory, TemplatesButtonsFactory>();

      // Registered as a singleton so the factory on the next line can reuse this same instance.
      container.RegisterSingleton<INavigationModel, L5NavigationModel>();
      // The factory resolves the singleton INavigationModel on each call and casts it, so
      // IAccountNavigationModel always yields that same L5NavigationModel. If L5NavigationModel
      // did not implement IAccountNavigationModel, the cast would throw InvalidCastException when
      // IAccountNavigationModel is resolved, not when it is registered.
      container.RegisterFactory<IAccountNavigationModel>(c => (IAccountNavigationModel)c.Resolve<INavigationModel>());
      container.RegisterSingleton<ISmartSearchModel, Luminar5.UI.Models.Search.SmartSearchModel>();

      // The instrument models are registered by their concrete types as singletons, so each tool
      // keeps one model instance across resolves.
      container.RegisterSingleton<L5EraseModel>();
      container.RegisterSingleton<PickerModel>();
      container.RegisterSingleton<LayerInstrumentModel>();
      container.RegisterSingleton<L5CloneStampModel>();

      container.RegisterSingleton<IPanoramaCropModel, PanoramaCropModel>();

      container.RegisterSingleton<ITemplateCommandValidator, TemplateCommandValidator>();
      container.RegisterSingleton<ITemplateAnalyticsHelper, TemplateAnalyticsHelper>();

      container.RegisterSingleton<IAccessibleImageMenuItems, L5AccessibleImageMenuItems>();

      container.RegisterSingleton<ITemplateDialog, TemplateDialog>();
      container.RegisterSingleton<IOverlayDialog, OverlayDialog>();

      container.RegisterSingleton<IUserCollectionTemplateFactory, UserCollectionTemplateFactory>();
      container.RegisterSingleton<IUserTemplateContextMenuFactory, TemplateContextMenuFactory>();

      // The base class FileMenuViewModel is mapped to L5FileMenuViewModel. Any constructor that
      // asks for FileMenuViewModel gets the subclass, shared as a single instance.
      container.RegisterSingleton<FileMenuViewModel, L5FileMenuViewModel>();
      container.RegisterSingleton<L5MainContentModel>();
      container.RegisterSingleton<MainContentViewModel>();
      container.RegisterSingleton<IFilterIconsColorProvider, FilterIconsColorProvider>();
      container.RegisterSingleton<ISmartFilterNameConverter, SmartFilterNameConverter>();

      container.RegisterSingleton<IOverlaysImageMenuItemsProvider, OverlaysImageMenuItemsProvider>();
      container.RegisterSingleton<ILayersTabNavigator, LayersTabNavigator>();
      container.RegisterSingleton<OverlaysNavigator>();
      container.RegisterSingleton<MaskingTabNavigator>();
      container.RegisterSingleton<IMaskNavigator, MaskNavigator>();
      container.RegisterSingleton<OverlayViewModelsFactory>();
      container.RegisterSingleton<OverlayTabsFactory>();
      container.RegisterSingleton<OverlayCategoryViewModelsFactory>();
      container.RegisterSingleton<OverlayCategoryDetailsViewModelsFactory>();
      container.RegisterSingleton<OverlayDetailsFactory>();
      container.RegisterSingleton<IOverlayMenuItemsFactory, OverlayMenuItemsFactory>();
      container.RegisterSingleton<IVideoFilesHelper, VideoFilesHelper>();
      container.RegisterSingleton<IWindowBackgroundChanger, WindowBackgroundChanger>();

      container.RegisterSingleton<IHintExecutor, HintExecutor>();
      container.RegisterSingleton<IVersionOnboardingExecutor, VersionOnboardingExecutor>();

      container.RegisterSingleton<LuminarNotification>();
      // Fully qualified names are used because these namespaces are not among the file's using
      // directives.
      container.RegisterSingleton<Common.Web.Interfaces.IPushNotificationApiHelper, Common.Web.Helpers.PushNotificationApiHelper>();

      container.RegisterSingleton<IPresetPreviewComposerCreator, PresetPreviewComposerCreator>();
      container.RegisterSingleton<IGenerativeToolsNavigator, GenerativeToolsNavigator>();
      container.RegisterSingleton<IHdrMergeViewAssociation, HdrMergeViewAssociation>();

      container.RegisterSingleton<AdjustmentsProgressViewModel>();
      container.RegisterSingleton<ProcessingStatusViewModel>();

      // Both branches register IPanoramaViewAssociation, so it always resolves. The migration
      // dialogs exist only outside plugin mode, so in a plugin resolving either named
      // IMigrationDialog fails.
      if (!_context.IsPlugin)
      {
        container.RegisterSingleton<IPanoramaViewAssociation, PanoramaViewAssociation>();
        // The two dialogs share one interface and differ only by registration name. A caller must
        // resolve with the DatabaseContainer or MigrationContainer name, and a resolve with no
        // name does not match either of them.
        container.RegisterSingleton<IMigrationDialog, StartupMigrationDialog>(UnityContainerTypeNames.DatabaseContainer);
        container.RegisterSingleton<IMigrationDialog, OpenCatalogMigrationDialog>(UnityContainerTypeNames.MigrationContainer);
      }
      else
      {
        container.RegisterSingleton<IPanoramaViewAssociation, PluginPanoramaViewAssociation>();
      }
    }
  }
}
