/*
 * Builds the Unity container for the DAM application and returns it from InitIOC. Implementations
 * are picked by PluginHelper.Instance.IsPluginMode, with plugin-specific types used only when it
 * is exactly true. Several services are registered through factory methods that store their first
 * result in a field of this instance, so every later resolution gets the same object. Some
 * factories resolve IDAMPathsProvider or IFiltersInfo from the same container, so those
 * registrations must be present before the dependent services are resolved.
 */
using Common.Core.Containers.Models;
using Common.Core.Controllers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;
using Common.Core.Managers.Layers;
using Common.Core.Models.Filters;
using Common.Core.MiplModels;
using Common.Core.Services;
using Common.Core.Storages;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Plugin;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Preview;
using Luminar.DAM.Core.Providers;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Interfaces;
using NLog;
using SharpGL.WPF;
using Unity;

namespace Luminar.DAM.Models
{
    internal class InjectionModel
    {
        /// <summary>
        /// Each of these fields starts null and is filled by its factory on first use. They belong
        /// to the InjectionModel instance, so a second InitIOC call on the same instance reuses
        /// them.
        /// </summary>
        private IDispatcher _dispatcher;
        private IDAMPathsProvider _pathsProvider;
        private ILogger _logger;
        private IIgnorePathsProvider _ignorePathsProvider;
        private IWorkspacesList _workspaceList;

        internal IUnityContainer InitIOC()
        {
            IUnityContainer container = new UnityContainer();

            container.RegisterSingleton<OpenGLContext>();

            container.RegisterFactory<IDispatcher>(GetDispatcher);

            // Operations
            container.RegisterType<IOperationFactory, DAMRevertibleOperationFactory>();
            container.RegisterSingleton<IOperationManager, OperationManager>();

            container.RegisterSingleton<ITaskManager, TaskManager>();

            // Controller
            container.RegisterSingleton<DAMController>();

            // Storage
            container.RegisterSingleton<DAMStorage>();

            // Paths providers
            container.RegisterFactory<IPathsProvider>(GetPathsProvider);
            // Both interfaces are bound to GetPathsProvider, which returns one cached object, so
            // resolving IPathsProvider or IDAMPathsProvider gives the same instance.
            container.RegisterFactory<IDAMPathsProvider>(GetPathsProvider);

            // DB Manager
            if (PluginHelper.Instance.IsPluginMode is true)
            {
                // In plugin mode a fake database manager is registered in place of DBManager.
                container.RegisterSingleton<IDBManager, DBManagerFake>();
            }
            else
            {
                container.RegisterSingleton<IDBManager, DBManager>();
            }

            // Not cached here: each resolution reads CatalogPathesProvider again from the shared
            // paths provider.
            container.RegisterFactory<IDAMCatalogPathesProvider>(GetCatalogPathesProvider);

            // Preview manager
            container.RegisterType<IPreviewLoader, PreviewLoader>();
            container.RegisterSingleton<IPreviewMemoryCacheManager, DAMPreviewMemoryCacheManager>();
            container.RegisterSingleton<IPreviewDiskCacheManager, DAMPreviewDiskCacheManager>();
            // Types registered with RegisterType, such as PreviewLoader and PreviewGetter, get a
            // new instance on each resolution, while RegisterSingleton registrations share one.
            container.RegisterType<PreviewGetter>();
            
            container.RegisterFactory<IIgnorePathsProvider>(GetIgnorePathsProvider);
            container.RegisterSingleton<IPathManager, PathManager>();
            container.RegisterSingleton<IFilePathsModel, FilesBlackListManager>();
            container.RegisterSingleton<IPreviewManager, PreviewManager>();
            container.RegisterSingleton<ICacheManager, DAMCacheManager>();

            container.RegisterSingleton<IUIController, UIController>();
            container.RegisterSingleton<IRenderManager, RenderManager>();

            container.RegisterType<IBindManager, BindManager>();

            container.RegisterType<INumberGeneratorService, NumberGeneratorService>();

            container.RegisterSingleton<ILayersManager, LuminarLayersManager>();

            container.RegisterSingleton<IGroupPresetNamesCollection, LuminarGroupPresetNamesCollection>();
            container.RegisterSingleton<IPresetsStorage, PresetsStorage>();
            container.RegisterSingleton<IPresetsManager, PresetsManager>();
            container.RegisterSingleton<IPresetsService, PresetsService>();
            
            RegisterImagesFilter(container);

            container.RegisterSingleton<IFiltersInfo, FiltersInfo>();

            container.RegisterSingleton<FiltersPreviewCollection>();

            // The workspace list is built once from the shared paths provider and the singleton
            // IFiltersInfo.
            container.RegisterFactory<IWorkspacesList>(GetWorkspacesList);

            container.RegisterFactory<ILogger>(GetLogger);

            if (PluginHelper.Instance.IsPluginMode is true)
            {
                container.RegisterSingleton<IImagesManager, ImagesManagerPlugin>();
            }
            else
            {
                container.RegisterSingleton<IImagesManager, ImagesManager>();
            }


            return container;
        }

        /// <summary>
        /// Registers the filter menu item types as singletons. FilterMenuItemsCreator is mapped to
        /// its SingleFilterMenuItemsCreator subclass.
        /// </summary>
        private static void RegisterImagesFilter(IUnityContainer container)
        {
            container.RegisterSingleton<IImageResourcesProvider, ImageResourcesProvider>();
            container.RegisterSingleton<IFilterMenuItemsCollection, SingleFilterSettingsMenuItemsCollection>();
            container.RegisterSingleton<FilterMenuItemsCreator, SingleFilterMenuItemsCreator>();
        }


        /// <summary>
        /// In standalone mode the provider is built from the catalog file path current at first
        /// resolution, and that instance is kept for all later resolutions.
        /// </summary>
        private IIgnorePathsProvider GetIgnorePathsProvider(IUnityContainer container)
        {
            if (_ignorePathsProvider is null)
            {
                var pathsProvider = container.Resolve<IDAMPathsProvider>();

                if (PluginHelper.Instance.IsPluginMode is true)
                {
                    _ignorePathsProvider = new PluginIgnorePathProvider();
                }
                else
                {
                    _ignorePathsProvider = new IgnorePathsProvider(pathsProvider.CatalogPathesProvider.CurrentCatalogFilePath);
                }
            }

            return _ignorePathsProvider;
        }

        private IDispatcher GetDispatcher(IUnityContainer container)
        {
            // If no WPF Application exists when this first runs, a null dispatcher is wrapped, and
            // that wrapper stays cached.
            return _dispatcher ?? (_dispatcher =  new ApplicationDispatcher(System.Windows.Application.Current?.Dispatcher));
        }

        private IDAMCatalogPathesProvider GetCatalogPathesProvider(IUnityContainer container)
        {
            return container.Resolve<IDAMPathsProvider>().CatalogPathesProvider;
        }

        private IDAMPathsProvider GetPathsProvider(IUnityContainer container)
        {
            // The resource assembly name is read on every call, but it only matters on the first
            // call, when it is passed to the provider that gets cached.
            var initialAppName = System.Windows.Application.ResourceAssembly.GetName().Name;

            return _pathsProvider ?? (_pathsProvider = PluginHelper.Instance.IsPluginMode switch
            {
                false => new DAMPathsProvider(initialAppName),
                true => new PluginPathsProvider(initialAppName)
            });
        }

        private IWorkspacesList GetWorkspacesList(IUnityContainer container)
        {
            return _workspaceList ?? (_workspaceList = new WorkspacesList(container.Resolve<IDAMPathsProvider>(), "quick_awesome", container.Resolve<IFiltersInfo>()));
        }

        private ILogger GetLogger(IUnityContainer container)
        {
            // GetCurrentClassLogger names the logger after the class that calls it, here
            // InjectionModel, so every component resolving ILogger shares this one logger.
            return _logger ?? (_logger = LogManager.GetCurrentClassLogger());
        }
    }
}
