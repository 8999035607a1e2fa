/*
 * Registers the Luminar 5 user interface services, view models, navigators and factories with a
 * Unity container, almost all as singletons. Each registration either maps an interface or base
 * type to the class that answers it, or registers a concrete class under its own type. Unity
 * builds a singleton lazily on its first resolve and reuses that instance for later requests from
 * the same container. Most registrations apply in every run, but the branch on the context's
 * plugin flag chooses the panorama view association and decides whether the named migration
 * dialogs exist.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Picker;
using Common.Infrastructure;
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
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.AiAssistant.Templates;
using Luminar.DAM.AiAssistant.ViewModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.DAM.TopMenu.ViewModels;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Tabs;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.BottomPanel;
using Luminar4.MainContent.Models;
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
using Luminar5.UI.RightPanel.Filters;
using Luminar5.UI.RightPanel.Templates;
using Luminar5.UI.ViewModels;
using Luminar5.UI.ViewModels.Locators;
using Luminar5.UI.ViewModels.RightPanel.Masking;
using Luminar5.UI.ViewModels.RightPanel.Overlays;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Tabs;
using Luminar5.UI.ViewModels.RightPanel.Tabs.Factories;
using Luminar5.UI.ViewModels.Tools;
using Luminar5.UI.ViewModels.TopMenu;
using Luminar5.UI.ViewModels.TopToolBar;
using Unity;
using Unity.Injection;

namespace Luminar5.UI.Models
{
    /// <summary>
    /// Applies the Luminar 5 registrations through the InitIOC hook of BaseInjectionModel, with its
    /// own copy of the injection context.
    /// </summary>
    public class ChineseUIInjectionModel : BaseInjectionModel
    {
        /// <summary>
        /// Kept only so that InitIOC can read IsPlugin and branch between the standalone and plugin
        /// registrations.
        /// </summary>
        private readonly InjectionModelContext _context;

        /// <summary>
        /// Passes both arguments to the base model and keeps the context for later reads in
        /// InitIOC.
        /// </summary>
        public ChineseUIInjectionModel(InjectionModelContext context, IUnityContainer container) : base(context, container) 
        {
            _context = context;
        }

        /// <summary>
        /// Fills the given container; with these lifetimes a service resolved several times from
        /// this container returns one shared instance.
        /// </summary>
        protected override void InitIOC(IUnityContainer container)
        {
            // Filter tabs and filter views are produced by the L5 factory classes, so components
            // that ask for either factory interface get the Luminar 5 variants.
            container.RegisterSingleton<IFiltersTabsFactory, L5FiltersTabsFactory>();
            container.RegisterSingleton<IFiltersTabsFactory, L5FiltersTabsFactory>();
            container.RegisterSingleton<IFilterViewFactory, L5FilterViewFactory>();
            container.RegisterSingleton<IPanoramaNavigationService, PanoramaNavigationService>();
            container.RegisterSingleton<IHdrMergeNavigationService, HdrMergeNavigationService>();
            container.RegisterSingleton<IPluginExtensionNavigation, PluginExtensionNavigation>();
            container.RegisterSingleton<IPanoramaPluginAdapter, PanoramaPluginAdapter>();

            // RegisterSingletons takes two interface types and one implementing class, so
            // L5RightPanelNavigationModel answers requests for right panel navigation and for
            // right panel state reporting.
            container.RegisterSingletons<IRightPanelNavigationModel, IRightPanelStateReporter, L5RightPanelNavigationModel>();
            container.RegisterSingleton<ILayersPanelNavigationModel, LeftPanelNavigationModel>();
            container.RegisterSingleton<ITopBarButtonsStateManager, L5TopBarButtonsStateManager>();
            container.RegisterSingleton<ISettingsButtonsStateManager, SettingsBarStateManager>();
            // Same two-interface form: ToolsFiltersTabStateReporter serves both as the reporter
            // and as the notifier of the tools and filters tab state.
            container.RegisterSingletons<IToolsFiltersTabStateReporter, IToolsFiltersTabStateNotifier, ToolsFiltersTabStateReporter>();
            // Registered under its concrete type with no interface, so consumers must ask for
            // L5NavigationFactory itself.
            container.RegisterSingleton<L5NavigationFactory>();
            container.RegisterSingleton<IPanelsVisibilitySettings, L5PanelsVisibilitySettings>();
            container.RegisterSingleton<IViewModelsLocator, L5ViewModelsLocator>();

            container.RegisterSingleton<ITopToolbarViewModel, TopToolbarViewModel>();

            container.RegisterSingleton<IAiAssistantViewModel, AiAssistantViewModel>();
            container.RegisterSingleton<IAssistantTemplateSelectionManager, AssistantTemplateSelectionManager>();

            // ImageSettingsViewModel answers requests for both the toolbar view model and the
            // compare settings view model.
            container.RegisterSingletons<IToolBarViewModel, ICompareSettingsViewModel, ImageSettingsViewModel>();

            container.RegisterSingleton<ITemplatesTabNavigator, TemplatesTabNavigator>();
            container.RegisterSingleton<ITemplatesNavigator, TemplatesNavigator>();
            container.RegisterSingleton<ITemplatesViewModelsFactory, TemplatesViewModelsFactory>();
            container.RegisterSingleton<ITemplateCollectionTabFactory, TemplateCollectionTabFactory>();
            container.RegisterSingleton<ITemplatesButtonsFactory, TemplatesButtonsFactory>();

            // Components asking for INavigationModel receive the L5NavigationModel implementation.
            container.RegisterSingleton<INavigationModel,L5NavigationModel>();
            // The erase, picker, layer instrument and clone stamp models are registered by
            // concrete type, so they can only be injected by class name and not through an
            // interface.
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


            // Keyed on the base class FileMenuViewModel, so any request for that type yields the
            // L5FileMenuViewModel subclass.
            container.RegisterSingleton<FileMenuViewModel, L5FileMenuViewModel>();
            container.RegisterSingleton<L5MainContentModel>();
            container.RegisterSingleton<MainContentViewModel>();

            container.RegisterSingleton<IFilterIconsColorProvider, FilterIconsColorProvider>();

            container.RegisterSingleton<ISmartFilterNameConverter,SmartFilterNameConverter>();
            container.RegisterSingleton<IOverlaysImageMenuItemsProvider,OverlaysImageMenuItemsProvider>();
            container.RegisterSingleton<ILayersTabNavigator, LayersTabNavigator>();
            // The overlay navigators and overlay factories here are concrete-type singletons; the
            // overlay menu items factory alone is reachable through an interface.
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
            container.RegisterSingleton<IVersionOnboardingExecutor, VersionOnboardingExecutor>();
            container.RegisterSingleton<IHintExecutor, HintExecutor>();

            container.RegisterSingleton<LuminarNotification>();
            container.RegisterSingleton<IPresetPreviewComposerCreator, PresetPreviewComposerCreator>();

            container.RegisterSingleton<IGenerativeToolsNavigator, GenerativeToolsNavigator>();

            container.RegisterSingleton<IHdrMergeViewAssociation, HdrMergeViewAssociation>();

            // Progress and processing status view models are singletons, so every view that binds
            // them reads the same state.
            container.RegisterSingleton<AdjustmentsProgressViewModel>();
            container.RegisterSingleton<ProcessingStatusViewModel>();

            // Standalone runs and plugin runs need different panorama view handling, and only
            // standalone runs get migration dialogs.
            if (!_context.IsPlugin)
            {
                // Standalone panorama views use PanoramaViewAssociation; the plugin branch below
                // registers PluginPanoramaViewAssociation for the same interface instead.
                container.RegisterSingleton<IPanoramaViewAssociation, PanoramaViewAssociation>();

                // Two named registrations of IMigrationDialog: resolving with the StandAlone name
                // gives StartupMigrationDialog, and resolving with the OpenCatalog name gives
                // OpenCatalogMigrationDialog. The names keep both mappings side by side instead of
                // one replacing the other.
                container.RegisterSingleton<IMigrationDialog, StartupMigrationDialog>(ApplicationEnvironment.UnityContainerTypeNames.StandAlone);
                container.RegisterSingleton<IMigrationDialog, OpenCatalogMigrationDialog>(ApplicationEnvironment.UnityContainerTypeNames.OpenCatalog);
            }
            else
            {
                // In plugin mode, neither named IMigrationDialog registration is made, so
                // resolving a migration dialog by those names has nothing registered here to
                // return.
                container.RegisterSingleton<IPanoramaViewAssociation, PluginPanoramaViewAssociation>();
            }
        }
    }
}
