/*
 * Builds a working catalogue under a root folder without running the catalogue container's own
 * start. The constructor puts paths, settings, EXIF loader, storage and event mediator into a new
 * static IOContainer. It then creates the database and the managers in dependency order, attaches
 * them to the container by reflection and makes that container current in its own main container.
 * OpenAsync loads or creates the catalogue file and builds the folder tree only when it opened.
 * Every fixture must end with CloseAsync or Dispose, which stops background work, closes the
 * database and clears the static container, so two fixtures must not be alive at once.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.MiplModels;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Storages;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar4.Core.Providers;
using Luminar5.UI.Models.Search;
using Moq;
using StbImageWriteSharp;
using Unity;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// A catalogue in a folder of its own, with its managers joined as the catalogue's container
    /// joins them (the container's own start needs the WPF dispatcher): its store, images, folders,
    /// albums, shortcuts, imports, metadata, backups and, where asked, its smart search; the
    /// container holds them and is the main container's current catalogue.
    /// </summary>
    internal sealed class CatalogueFixture : IDisposable
    {
        /// <summary>
        /// One task manager for images, navigator, file system, nodes and importer; Dispose stops
        /// it.
        /// </summary>
        private readonly TaskManager _taskManager = new TaskManager();

        private sealed class FixtureMain : MainContainer
        {
            public FixtureMain() : base(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>())
            {
            }

            /// <summary>
            /// Lets the fixture set the main container's current catalogue from outside.
            /// </summary>
            public void Open(LuminarContainer container) => Current = container;
        }

        /// <summary>
        /// Property initializers such as Main, Operations, Storage, Dialogs, Tutorials and
        /// Extensions run before this body, so they are ready to be passed in below.
        /// </summary>
        private CatalogueFixture(string root, bool smartSearch)
        {
            Root = root;
            Container = new LuminarContainer(Main, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null);
            Events = new ContainerEventManager(Container);
            Paths = new L4PathsProvider(root);
            var mediator = new EventMediatorContainer();
            mediator.RegisterEventGroup(typeof(ImageModelEventsGroup), new ImageModelEventsGroup());
            var settings = new DAMSettings(new DAMStateSettings(Paths));
            // Replaces any earlier static container without keeping it; Dispose later sets it to
            // null.
            IOContainer.Instance = new UnityContainer()
                .RegisterInstance<IDAMPathsProvider>(Paths)
                .RegisterInstance<IDAMSettings>(settings)
                .RegisterInstance<IExifLoader>(new ExifLoader())
                .RegisterInstance(new LuminarStorage())
                .RegisterInstance<IEventMediatorContainer>(mediator);
            CatalogPaths = new DAMCatalogPathsProvider(Paths);
            DB = new DBManager(new DBContext(false, CatalogPaths, Paths, new CatalogsHistoryManager(settings, null), null,
                Mock.Of<IApplicationInfo>(x => x.AppVersion == new Version(1, 0)), null, new DBUpdateTracker()));
            var previewManager = Mock.Of<IPreviewManager>();
            var imageLoader = Mock.Of<IImageLoader>();
            BlackList = new FilePathsModel(Paths);
            Backup = new BackupManager(DB, Paths, CatalogPaths, new FileSystem(), mediator);
            var pathManager = new PathManager(Storage, DB, null);
            // Smart search is built only on request; otherwise SmartSearch stays null and null is
            // what the images manager and the container receive.
            if (smartSearch)
            {
                settings.SmartSearchEnabled = true;
                IOContainer.Instance.RegisterInstance<IDAMCommandMediatorContainer>(new DAMCommandMediatorContainer());
                // Created before the images manager, which is given it as a dependency.
                SmartSearch = new SmartSearchManager(settings, EventContainer.EventInstance.EventAggregator, Extensions, CatalogPaths, DB);
            }
            Images = new ImagesManager(DB, Storage, Events, previewManager, null, pathManager, _taskManager, Operations, Backup, BlackList, CatalogPaths,
                imageLoader, null, mediator, EventContainer.EventInstance.EventAggregator, null, SmartSearch, null);
            // The same video manager is shared by the updating manager and the node manager.
            var videos = new VideoAttributesManager(Mock.Of<IVideoFilesHelper>(), DB, Images, new ExifLoader(), mediator, BlackList, null);
            Updating = new ImageUpdatingManager(DB, Images, videos, new ExifLoader(), mediator, null, BlackList);
            Import = new ImportManager(DB, Storage, new LuminarStorage(), Operations, previewManager, BlackList, Images, Backup, Paths, new ExifLoader(), imageLoader);
            var navigator = new NodeNavigator(Storage, _taskManager, null, Mock.Of<IPluginHelper>(), Updating);
            var ignorePaths = new IgnorePathsProvider();
            var fileSystemManager = new FileSystemManager(ignorePaths, _taskManager);
            Nodes = new NodeManager(null, false, Events, DB, Storage, fileSystemManager, pathManager, _taskManager, BlackList, Images, Backup, ignorePaths, Import,
                new ImportForQuickEditsManager(Tutorials.Object), Mock.Of<ISmartFilterNameConverter>(), null, null, navigator, Dialogs.Object, mediator, new RawJpgPairManager(), Updating,
                Mock.Of<ILicenseChecker>(), EventContainer.EventInstance.EventAggregator, new GalleryManager(), null, null, videos, Mock.Of<IExtensionsManager>());
            // The importer comes last because it takes the node, images and updating managers
            // built above.
            Importer = new FolderImporter(Nodes, Images, Updating, fileSystemManager, Storage, _taskManager, null, null);
            // nameof keeps these names checked at compile time, but each property is assigned by
            // reflection and must have a setter SetValue can call.
            foreach (var (name, value) in new (string, object)[] { (nameof(LuminarContainer.DBManager), DB), (nameof(LuminarContainer.Storage), Storage),
                         (nameof(LuminarContainer.ImagesManager), Images), (nameof(LuminarContainer.NodeManager), Nodes), (nameof(LuminarContainer.NodeNavigator), navigator),
                         (nameof(LuminarContainer.ContainerEventManager), Events),
                         (nameof(LuminarContainer.SmartSearchManager), SmartSearch), (nameof(LuminarContainer.LostEditsManger), new LostEditsManger(Main)) })
            {
                typeof(LuminarContainer).GetProperty(name).SetValue(Container, value);
            }
            ((FixtureMain)Main).Open(Container);
        }

        /// <summary>
        /// The main container, whose current catalogue this is.
        /// </summary>
        public MainContainer Main { get; } = new FixtureMain();

        public LuminarContainer Container { get; }

        /// <summary>
        /// The extensions the smart search is offered: its own.
        /// </summary>
        public IExtensionsManager Extensions { get; } = Mock.Of<IExtensionsManager>(x => x.IsSmartSearchAvailable);

        public SmartSearchManager SmartSearch { get; }

        /// <summary>
        /// The dialogs the catalogue's errors are shown in.
        /// </summary>
        public Mock<IDialogCreator> Dialogs { get; } = new Mock<IDialogCreator> { DefaultValue = DefaultValue.Mock };

        public string Root { get; }

        /// <summary>
        /// The education centre's lessons the catalogue is offered: none unless a test says.
        /// </summary>
        public Mock<ITutorialService> Tutorials { get; } = new Mock<ITutorialService>();

        /// <summary>
        /// A fixed path under root, so reopening the same root finds the catalogue written before.
        /// </summary>
        public string CatalogPath => Path.Combine(Root, "Catalog", "catalog.luminar");

        public L4PathsProvider Paths { get; }

        public DAMCatalogPathsProvider CatalogPaths { get; }

        public DBManager DB { get; }

        public OperationManager Operations { get; } = new OperationManager();

        public DAMStorage Storage { get; } = new DAMStorage();

        public ContainerEventManager Events { get; }

        public FilePathsModel BlackList { get; }

        public BackupManager Backup { get; }

        public ImagesManager Images { get; }

        public ImageUpdatingManager Updating { get; }

        public ImportManager Import { get; }

        public NodeManager Nodes { get; }

        public FolderImporter Importer { get; }

        /// <summary>
        /// Opens the catalogue in root (making it when there is none) and builds its tree.
        /// </summary>
        public static async Task<CatalogueFixture> OpenAsync(string root, Action<CatalogueFixture> beforeTree = null, bool smartSearch = false)
        {
            var fixture = new CatalogueFixture(root, smartSearch);
            // Runs after the managers are built but before the catalogue loads and the tree is
            // made, so a test can set up mocks such as Tutorials in time.
            beforeTree?.Invoke(fixture);
            // The preview database path is derived from the catalogue path.
            var result = await fixture.DB.LoadCatalogAsync(fixture.CatalogPath, PreviewNameGenerator.GetPreviewDbFilePath(fixture.CatalogPath));
            // When the catalogue does not open, the tree is not built and the fixture is returned
            // without it.
            if (result.IsCatalogOpened)
            {
                await fixture.Nodes.InitNodesAsync(false);
            }
            return fixture;
        }

        /// <summary>
        /// A folder of small images (PNG files of the sizes given, or 64 by 64) under root.
        /// </summary>
        public string MakeFolder(string name, params string[] files)
        {
            // CreateDirectory returns the existing folder when it is already there, so a name can
            // be reused.
            var folder = Directory.CreateDirectory(Path.Combine(Root, "Photos", name)).FullName;
            foreach (var file in files)
            {
                // Every file is written 64 by 64 pixels.
                WritePng(Path.Combine(folder, file), 64, 64);
            }
            return folder;
        }

        public static void WritePng(string path, int width, int height)
        {
            using var stream = File.Create(path);
            // The buffer holds width × height × 3 zero bytes, one RGB triple per pixel; for 64 by
            // 64 that is 12288 bytes, a black image.
            new ImageWriter().WritePng(new byte[width * height * 3], width, height, ColorComponents.RedGreenBlue, stream);
        }

        public FolderNodeModel Folder(string path) => Nodes.FindFolder(path);

        public SmartFilterNodeModel Shortcut(DefaultSmartFiltersEnum type) => Nodes.GetSmartFilterModel(type);

        /// <summary>
        /// Single throws unless exactly one cached image has this path.
        /// </summary>
        public IDAMImageModel Image(string path) => Storage.ImageCache.GetAll().Single(x => x.GetImagePath() == path);

        public static async Task WaitUntilAsync(Func<bool> condition)
        {
            // Checks up to 200 times with 25 ms between checks, about five seconds in all.
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }
            // One last check after the final delay, so a state reached during that delay still
            // counts.
            if (!condition())
            {
                throw new TimeoutException("The catalogue did not reach the state awaited.");
            }
        }

        /// <summary>
        /// Waits for what was written to the catalogue and closes it.
        /// </summary>
        public async Task CloseAsync()
        {
            // Pending database writes finish before closing, so a catalogue reopened on the same
            // root sees them.
            await DB.WaitDBOperationsAsync();
            Dispose();
        }

        public void Dispose()
        {
            // Smart search and the background updating and tasks are stopped before the database
            // closes. The static container is cleared last, so the next fixture starts from
            // nothing.
            SmartSearch?.Dispose();
            Updating.StopUpdate();
            _taskManager.Stop();
            DB.CloseDBContext();
            IOContainer.Instance = null;
        }
    }
}
