/*
 * Configures the Unity dependency container for the main content by extending the library-level
 * setup from the base class: each override first runs the base version, then adds or replaces
 * mappings for filters, presets, history, menus, navigation and view models. The plugin flag
 * passed to the constructor decides whether migration services are registered and which paths
 * provider is built. The paths provider and workspace list are created on first request and the
 * same instances are returned afterwards.
 */
using System.Windows.Threading;

using Luminar4.Core.DTO;

using Common.App;
using Common.App.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Presets;
using Common.Core.Managers;
using Common.Core.Models.Filters;
using Common.Core.Processing.RenderSettings;
using Common.Core.Storages;
using Common.Filters.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Extensions;

using Luminar.Filters.Interfaces;

using Luminar4.Core.Filters;
using Luminar4.Core.Managers;
using Luminar4.Core.Presets;
using Luminar4.Core.Providers;
using Luminar4.Core.Migration;
using Luminar4.Filters.Factories;
using Luminar4.Filters.Interfaces;
using Luminar4.Onboarding.Interfaces;
using Luminar4.Onboarding.ViewModels;
using Luminar4.RightPanel.Factories;
using Luminar4.RightPanel.ViewModels;
using Luminar4.RightPanel.Filters;
using Luminar4.TopToolBar.ViewModels;
using Luminar4.MainContent.Migration;

using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.TopMenu.ViewModels;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Gallery.Interfaces;
using Luminar4.MainContent.Converters;
using Luminar4.MainContent.MenuItems.Image;

using Luminar4.Core.History;
using Unity;
using Unity.Injection;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.TopMenu.States;
using Luminar.DAM.TopMenu.Migration;
using Common.Infrastructure.Interfaces.Helpers.NotificationsHelper;

namespace Luminar4.MainContent.Models
{
    public class InjectionModel : LibraryInjectionModel
    {
        /// <summary>
        /// Cache for GetWorkspacesList; stays null until the first call.
        /// </summary>
        private IWorkspacesList _workspaceList;

        /// <summary>
        /// All arguments pass straight to the base class, which exposes them later through members
        /// such as IsPlugin and ApplicationName.
        /// </summary>
        public InjectionModel(Dispatcher dispatcher, string applicationName, bool isPlugin,
                              bool isProfilePerformance)
            : base(dispatcher, applicationName, isPlugin, isProfilePerformance)
        {
        }

        protected override void InitIOC(IUnityContainer container)
        {
            // The base registrations run first, so a mapping made below for the same interface and
            // name replaces the base one in Unity.
            base.InitIOC(container);

            // RegisterSingleton gives one shared instance per container, created when first
            // resolved.
            container.RegisterSingleton<ILayersManager, LuminarLayersManager>();
            container.RegisterSingleton<IFiltersInfoProvider, FiltersInfoProvider>();
            container.RegisterSingleton<IEffectsInfoParser, EffectsInfoParser>();
            container.RegisterSingleton<IWorkspacesManager, WorkspacesManagerDummy>();
            container.RegisterSingleton<IEffectsFactory, EffectsFactory>();
            container.RegisterSingleton<IFiltersFactory, FiltersFactory>();
            // The group factory is bound to FiltersGroupDTO as its generic argument.
            container.RegisterSingleton<IFiltersGroupFactory, FiltersGroupFactory<FiltersGroupDTO>>();
            container.RegisterSingleton<IFiltersTabsFactory, FiltersTabsFactory>();
            // Registered under its own concrete type, so consumers resolve RightPanelViewModel
            // directly rather than through an interface.
            container.RegisterSingleton<RightPanelViewModel>();
            container.RegisterSingleton<IHistoryStepNamesProvider, HistoryStepNamesProvider>();
            container.RegisterSingleton<IFiltersDTOFactory, FiltersDTOFactory>();
            container.RegisterSingleton<IFilterOrderParser, FilterOrderParser>();
            container.RegisterSingleton<IFiltersIdentifiersProvider, FiltersIdentifiersProvider>();
            container.RegisterSingleton<IPresetSerializer, PresetSerializer>();
            container.RegisterSingleton<IAccessibleImageMenuItems, AccessibleImageMenuItems>();
            container.RegisterSingleton<INonAccessibleImageMenuItems, NonAccessibleImageMenuItems>();
            container.RegisterSingleton<ISmartFilterNameConverter, SmartFilterNameConverter>();

            // Loaders for stored history states and presets.
            container.RegisterSingleton<IHistoryStateLoader, HistoryStateLoader>();
            container.RegisterSingleton<IPresetLoader, PresetLoader>();

            container.RegisterSingleton<IFilterViewFactory, FilterViewFactory>();
            // TopMenuViewModel and OnboardingMainViewModel are concrete-type singletons like
            // RightPanelViewModel.
            container.RegisterSingleton<TopMenuViewModel>();
            container.RegisterSingleton<ITopToolbarViewModel, TopToolbarViewModel>();
            container.RegisterSingleton<OnboardingMainViewModel>();

            container.RegisterSingleton<IShortcutsViewModel, ShortcutsViewModel>();

            container.RegisterSingleton<INavigationModel, NavigationModel>();
            container.RegisterSingleton<IRightPanelNavigationModel, RightPanelNavigationModel>();

            // Resolving FileMenuViewModel yields the L4FileMenuViewModel subclass.
            container.RegisterSingleton<FileMenuViewModel, L4FileMenuViewModel>();
            // Sets the ImageInpaintMethod property to the Crop value on each EraseSettingsHelper
            // the container builds.
            InjectionProperty imageInpaintMethodProp =
                new InjectionProperty(nameof(EraseSettingsHelper.ImageInpaintMethod), MiplWrapper.ImageInpaintMethodEnum.ImageInpaintMethodCrop);
            // RegisterType without a lifetime is transient in Unity, so each resolve of
            // IEraseSettings creates a new helper with that property set.
            container.RegisterType<IEraseSettings, EraseSettingsHelper>(imageInpaintMethodProp);
        }

        protected override void InitPluginTypes(IUnityContainer container)
        {
            base.InitPluginTypes(container);

            // Migration services are registered only in the standalone application, not in the
            // plugin.
            if (!this.IsPlugin)
            {
                container.RegisterSingleton<IMigrator, Migrator>();
                // The two dialogs share one interface, so they are told apart by registration name
                // and must be resolved by that name.
                container.RegisterSingleton<IMigrationDialog, StartupMigrationDialog>(UnityContainerTypeNames.InstanceTypeName);
                container.RegisterSingleton<IMigrationDialog, OpenCatalogMigrationDialog>(UnityContainerTypeNames.CatalogTypeName);
            }
        }

        protected override IPathsProvider GetPathsProvider(IUnityContainer container)
        {
            // Builds the provider once and stores it in PathsProvider; the cast gives both
            // branches of the conditional a common type.
            return this.PathsProvider ?? (this.PathsProvider = this.IsPlugin ? new PluginPathsProvider(this.ApplicationName) : (IPathsProvider)new Lum4PathsProvider(this.ApplicationName));
        }

        protected override IWorkspacesList GetWorkspacesList(IUnityContainer container)
        {
            // Creates an EmptyWorkspacesList on the first call and returns that same instance on
            // later calls.
            return this._workspaceList ?? (this._workspaceList = new EmptyWorkspacesList());
        }
    }
}
