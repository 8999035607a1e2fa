/*
 * Configures the Unity container for the Luminar 4 application on top of AppInjectionModel.
 * InitIOC adds type registrations after the base ones. InitPluginTypes adds migration types only
 * when not running as a plugin, and further overrides supply a paths provider and an empty
 * workspace list. One ViewModelsLocator is built lazily and cached; it serves two locator
 * registrations and also provides the crop selector, which is its right panel view model.
 * Luminar4ApplicationInfo supplies the fixed identity values that are registered for
 * IApplicationInfo.
 */
using Common.Brush.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Presets;
using Common.Core.Processing.RenderSettings;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Consts;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.ViewModels;
using Luminar.DAM.AppBase.ViewModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.DAM.TopMenu.ViewModels;
using Luminar4.Core.Filters;
using Luminar4.Core.History;
using Luminar4.Core.Managers;
using Luminar4.Core.Presets;
using Luminar4.Core.Providers;
using Luminar4.EducationCenter.Service;
using Luminar4.Filters.Factories;
using Luminar4.Filters.Interfaces;
using Luminar4.MainContent.Converters;
using Luminar4.MainContent.Helpers;
using Luminar4.MainContent.MenuItems.Image;
using Luminar4.MainContent.Migration;
using Luminar4.MainContent.Models.Factories;
using Luminar4.MainContent.ViewModels.Locators;
using Luminar4.RightPanel.Factories;
using Luminar4.RightPanel.Filters;
using Luminar4.TopToolBar.ViewModels;
using MiplWrapper;
using Prism.Events;
using Unity;
using Unity.Injection;
using AppInjectionModel = Luminar.DAM.AppBase.AppInjectionModel;

namespace Luminar4.MainContent.Models
{
    public class L4InjectionModel : AppInjectionModel
    {
        /// <summary>
        /// Each of these caches is filled on first request and returned unchanged afterwards.
        /// </summary>
        private IWorkspacesList _workspaceList;
        private ViewModelsLocator _viewModelsLocator;
        private Luminar.DAM.Core.Interfaces.ICropSelector _cropSelector;

        public L4InjectionModel(System.Windows.Threading.Dispatcher dispatcher, IEventAggregator eventAggregator,
            IWindowHelper windowHelper, string applicationName, bool isPlugin, bool isProfilePerformance)
            : base(dispatcher, eventAggregator, windowHelper, applicationName, isPlugin, isProfilePerformance)
        {
        }

        protected override void InitIOC(IUnityContainer container)
        {
            // The base registrations run first; in Unity a later registration of the same type and
            // name replaces an earlier one, so the entries below win over any base registration
            // for the same type.
            base.InitIOC(container);

            // RegisterType without a lifetime gives a new instance on every resolve, whereas the
            // RegisterSingleton calls share one instance per container.
            container.RegisterType<Luminar.DAM.Gallery.Helpers.IDateIntervalFormatter, Luminar.DAM.Gallery.Helpers.DateIntervalFormatter>();
            container.RegisterType<IOnlineUrls, Luminar4OnlineUrls>();
            container.RegisterType<IApplicationInfo, Luminar4ApplicationInfo>();
            container.RegisterSingleton<ILayersManager, LuminarLayersManager>();
            container.RegisterSingleton<IFiltersInfoProvider, FiltersInfoProvider>();
            container.RegisterSingleton<IEffectsInfoParser, EffectsInfoParser>();
            // Workspace support is wired to WorkspacesManagerDummy here and to an
            // EmptyWorkspacesList in GetWorkspacesList.
            container.RegisterSingleton<IWorkspacesManager, Common.Core.Managers.WorkspacesManagerDummy>();
            container.RegisterSingleton<IEffectsFactory, EffectsFactory>();
            container.RegisterSingleton<Luminar.Filters.Interfaces.IFiltersFactory, Luminar4.Filters.Factories.FiltersFactory>();
            container.RegisterSingleton<IFiltersGroupFactory, Common.Core.Models.Filters.FiltersGroupFactory<Luminar4.Core.DTO.FiltersGroupDTO>>();
            container.RegisterSingleton<IFiltersTabsFactory, FiltersTabsFactory>();
            container.RegisterSingleton<IHistoryStepNamesProvider, HistoryStepNamesProvider>();
            container.RegisterSingleton<IFiltersDTOFactory, FiltersDTOFactory>();
            container.RegisterSingleton<IFilterOrderParser, FilterOrderParser>();
            container.RegisterSingleton<IFiltersIdentifiersProvider, FiltersIdentifiersProvider>();
            container.RegisterSingleton<IPresetSerializer, PresetSerializer>();

            container.RegisterSingleton<IAccessibleImageMenuItems, AccessibleImageMenuItems>();
            container.RegisterSingleton<INonAccessibleImageMenuItems, NonAccessibleImageMenuItems>();
            container.RegisterSingleton<ISmartFilterNameConverter, SmartFilterNameConverter>();

            container.RegisterSingleton<IHistoryStateLoader, HistoryStateLoader>();
            container.RegisterSingleton<IPresetLoader, PresetLoader>();

            container.RegisterSingleton<IFilterViewFactory, FilterViewFactory>();

            // Concrete types registered without an interface are resolved by their own type as
            // singletons.
            container.RegisterSingleton<TopMenuViewModel>();
            container.RegisterSingleton<ITopToolbarViewModel, TopToolbarViewModel>();
            container.RegisterSingleton<IShortcutsViewModel, ShortcutsViewModel>();
            container.RegisterSingleton<INavigationModel, NavigationModel>();
            container.RegisterSingleton<IRightPanelNavigationModel, RightPanelNavigationModel>();
            // A request for the base FileMenuViewModel yields the L4FileMenuViewModel singleton.
            container.RegisterSingleton<Luminar.DAM.TopMenu.ViewModels.FileMenuViewModel, L4FileMenuViewModel>();
            container.RegisterSingleton<Luminar.Filters.Models.FilterValuesSaver>();
            container.RegisterSingleton<Luminar.Filters.Models.QuickCompareValueSaver>();
            container.RegisterSingleton<NavigationFactory>();
            // Both factory registrations go through GetViewModelsFactory, so
            // IRightPanelViewModelsLocator and ViewModelsLocator resolve to the same cached
            // instance.
            container.RegisterFactory<IRightPanelViewModelsLocator>(GetViewModelsFactory);
            container.RegisterFactory<ViewModelsLocator>(GetViewModelsFactory);
            // Each resolve builds a new EraseSettingsHelper, and Unity sets its ImageInpaintMethod
            // property to ImageInpaintMethodEnum.Nine by property injection.
            container.RegisterType<Common.Core.Interfaces.IEraseSettings, EraseSettingsHelper>(
                new InjectionProperty("ImageInpaintMethod", ImageInpaintMethodEnum.Nine));
            container.RegisterSingleton<BrushModel>();
            container.RegisterSingleton<IPanelsVisibilitySettings, L4PanelsVisibilitySettings>();

            container.RegisterFactory<Luminar.DAM.Core.Interfaces.ICropSelector>(GetCropSelector);

            container.RegisterSingleton<ITutorialService, TutorialService>();
            container.RegisterSingleton<IDAMPanelsVisibilityManager, L4PanelsVisibilityManager>();
        }

        /// <summary>
        /// On the first call this resolves the right panel view model from the shared locator and
        /// caches it as the crop selector. Because that view model is assigned to an ICropSelector
        /// field, RightPanelViewModel must implement ICropSelector.
        /// </summary>
        private object GetCropSelector(IUnityContainer container)
        {
            return _cropSelector ?? (_cropSelector = GetViewModelsFactory(container).GetRightPanelViewModel());
        }

        /// <summary>
        /// The container argument matters only on the first call; later calls return the locator
        /// built from that first container, whatever container is passed.
        /// </summary>
        private ViewModelsLocator GetViewModelsFactory(IUnityContainer container)
        {
            return _viewModelsLocator ?? (_viewModelsLocator = new ViewModelsLocator(container));
        }

        /// <summary>
        /// Plugin mode adds nothing beyond the base types. The standalone app registers the
        /// migrator and two named IMigrationDialog singletons: LibraryTypesContainer resolves
        /// StartupMigrationDialog, and FullTypesContainer resolves OpenCatalogMigrationDialog.
        /// </summary>
        protected override void InitPluginTypes(IUnityContainer container)
        {
            base.InitPluginTypes(container);
            if (!IsPlugin)
            {
                container.RegisterSingleton<Common.Infrastructure.Interfaces.Migration.IMigrator, Luminar4.Core.Migration.Migrator>();
                container.RegisterSingleton<IMigrationDialog, StartupMigrationDialog>(UnityContainerTypeNames.LibraryTypesContainer);
                container.RegisterSingleton<IMigrationDialog, OpenCatalogMigrationDialog>(UnityContainerTypeNames.FullTypesContainer);
            }
        }

        protected override IPathsProvider GetPathsProvider(IUnityContainer container)
        {
            // The cast gives both branches of the conditional a common type. Both providers are
            // built from ApplicationName, and the result is stored in PathsProvider for reuse.
            return PathsProvider ?? (PathsProvider = IsPlugin
                                     ? (IPathsProvider)new Luminar.DAM.Infrastructure.Common.PluginPathsProvider(ApplicationName)
                                     : new Lum4PathsProvider(ApplicationName));
        }

        protected override IWorkspacesList GetWorkspacesList(IUnityContainer container)
        {
            return _workspaceList ?? (_workspaceList = new Common.Core.Storages.EmptyWorkspacesList());
        }
    }

    public class Luminar4ApplicationInfo : Common.Infrastructure.ApplicationEnvironment.BaseApplicationInfo
    {
        public override string AppNameLicensing => "Luminar4";

        public override Common.Infrastructure.Enums.ApplicationIDEnum ApplicationID => Common.Infrastructure.Enums.ApplicationIDEnum.Luminar;

        public override Common.Infrastructure.Enums.ApplicationTypeEnum ApplicationType => Common.Infrastructure.Enums.ApplicationTypeEnum.Full;

        public override Common.Infrastructure.Logics.Special.BundleIdEnum BundleId => Common.Infrastructure.Logics.Special.BundleIdEnum.Luminar4;

        public override int DefaultPresetGroupId => 5;
    }
}
