/*
 * Drives the catalogue's commands end to end over a real catalogue that CatalogueFixture builds in
 * a temporary folder made for each test. OpenAsync opens the catalogue and registers the command
 * container, the gallery and a common-command mock in the fixture's static container. It then
 * builds the command manager over a Main whose current container carries the fixture's managers.
 * Catalogue changes land in the background, so tests poll with WaitUntilAsync, close with
 * CloseAsync so writes finish, and some reopen the catalogue to check what was stored. Composer
 * creation and navigation are mocks checked with Verify, and the editor tests route a mocked
 * composer to a real engine composer and to the shared operation history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Luminar.Core.Logics.Modes;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Mediators.CommandManagers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.MainContent;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Settings.Application;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.EventArgs;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Luminar5.Core.Extensions;
using MiplWrapper;
using Moq;
using Prism.Events;
using Unity;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The catalogue's undo and redo and the opening of image files and folders, through the command manager
    /// that handles them, over a catalogue made in the test.
    /// </summary>
    public class CatalogueCommandsTests : IDisposable
    {
        /// <summary>
        /// Made when xUnit creates the class instance for a test, so every test gets its own empty
        /// folder; Dispose removes it with everything in it.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("catalogue-commands-").FullName;
        /// <summary>
        /// Tests verify through this mock whether, and for which image, Open built a composer.
        /// </summary>
        private readonly Mock<IImageComposerCreator> _composers = new Mock<IImageComposerCreator>();
        private readonly Mock<INavigationManager> _navigation = new Mock<INavigationManager>();
        /// <summary>
        /// These real managers are exposed to the command manager through the
        /// ICommonCommandMediatorContainer mock registered in OpenAsync; tests execute their
        /// commands directly.
        /// </summary>
        private readonly FilesCommandManager _files = new LuminarFilesCommandManager(null);
        private readonly ImageCommandManager _images = new LuminarImageCommandManager(new EditorContainer());
        /// <summary>
        /// One history shared by the command manager and by the editor composer's RecordEditAction
        /// callback, so edits made in OpenInEditor are what the editor's Undo and Redo step
        /// through.
        /// </summary>
        private readonly ImageOperationManager _history = new ImageOperationManager(new EventAggregator());
        /// <summary>
        /// OpenInEditor sets its CurrentImageComposer; the erase and clone history managers and the
        /// command manager are given the same mock.
        /// </summary>
        private readonly Mock<IImageComposerStorage> _composerStorage = new Mock<IImageComposerStorage>();
        private readonly EraseHistoryManager _eraseHistory;

        /// <summary>
        /// Built here because a field initializer cannot read another instance field such as
        /// _composerStorage.
        /// </summary>
        public CatalogueCommandsTests() => _eraseHistory = new EraseHistoryManager(_composerStorage.Object, new EventAggregator());

        /// <summary>
        /// Runs after each test; the fixture's catalogue files live under _root, so the catalogue
        /// must already be closed or disposed by then.
        /// </summary>
        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// A second main container over the fixture's managers. Tests make one for each model that
        /// needs a MainContainer, and each construction sets Current.
        /// </summary>
        private sealed class Main : MainContainer
        {
            public Main(CatalogueFixture catalogue) : base(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>())
            {
                // The property names below are checked at compile time by nameof, but they are
                // assigned through reflection, so each must keep a setter that SetValue can call.
                var container = new Catalogue(this, catalogue);
                foreach (var (name, value) in new (string, object)[] { (nameof(LuminarContainer.OperationManager), catalogue.Operations),
                             (nameof(LuminarContainer.ImportManager), catalogue.Import), (nameof(LuminarContainer.DBManager), catalogue.DB),
                             (nameof(LuminarContainer.BlackListManager), catalogue.BlackList), (nameof(LuminarContainer.FolderImporter), catalogue.Importer) })
                {
                    typeof(LuminarContainer).GetProperty(name).SetValue(container, value);
                }
                // Makes the freshly filled catalogue container the one the main container hands
                // out as current.
                Current = container;
            }
        }

        /// <summary>
        /// A core container with no dependencies apart from an empty storage, enough for the image
        /// command manager built over it.
        /// </summary>
        private sealed class EditorContainer : Luminar.Core.Containers.LuminarContainer
        {
            public EditorContainer() : base(null, null, null, null, null, null, null)
            {
                LuminarStorage = new Luminar.Core.Storages.LuminarStorage();
            }
        }

        /// <summary>
        /// A catalogue container with no constructor dependencies. Only the images and node
        /// managers are assigned here, and Main fills the rest by reflection.
        /// </summary>
        private sealed class Catalogue : LuminarContainer
        {
            public Catalogue(MainContainer main, CatalogueFixture catalogue)
                : base(main, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null)
            {
                ImagesManager = catalogue.Images;
                NodeManager = catalogue.Nodes;
            }
        }

        /// <summary>
        /// Returns the fixture, the gallery and the command container that the command manager's
        /// commands are reached through.
        /// </summary>
        private async Task<(CatalogueFixture, GalleryManager, IDAMCommandMediatorContainer)> OpenAsync()
        {
            // The fixture must be opened first: its constructor replaces IOContainer.Instance with
            // a new container, which would drop anything registered before it.
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var commands = new DAMCommandMediatorContainer();
            var gallery = new GalleryManager();
            // Both property conditions in Mock.Of are set up together, so the mock answers
            // FilesCommands with _files and ImageCommands with _images.
            IOContainer.Instance.RegisterInstance<IDAMCommandMediatorContainer>(commands).RegisterInstance(gallery)
                .RegisterInstance(Mock.Of<ICommonCommandMediatorContainer>(x => x.FilesCommands == _files && x.ImageCommands == _images));
            var main = new Main(catalogue);
            // The command manager is kept in no variable; tests reach what it wires only through
            // commands, _files and _images.
            _ = new DAMMediatorCommandManager(main, new OpenImagesModel(main, gallery, _navigation.Object, Mock.Of<IDialogCreator>()), Mock.Of<IDialogCreator>(),
                new DAMLoader(main, _composers.Object, gallery), _history, _composerStorage.Object, new Luminar.DAM.Core.Managers.FlipRotateImageManager(main), _eraseHistory,
                new CloneHistoryManager(_composerStorage.Object, new EventAggregator()), new LuminosityHistoryManager(), new ColorMaskHistoryManager(),
                new LocalOperationManager());
            return (catalogue, gallery, commands);
        }

        [Fact]
        public async Task UndoAndRedo_TakeARatingBackAndForth_AndAreOffWithNoHistory()
        {
            var (catalogue, _, commands) = await OpenAsync();
            var folder = catalogue.MakeFolder("Trip", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var image = catalogue.Image(Path.Combine(folder, "a.png"));
            var history = commands.DamHistoryCommands;
            // Before any change the catalogue history is empty, so Undo is off.
            Assert.False(history.Undo.CanExecute());

            // Rating 5 is applied in the background; the wait polls until the image model shows
            // it.
            await catalogue.Images.SetImagesRatingAttribute(new List<IDAMImageModel> { image }, 5, true);
            await CatalogueFixture.WaitUntilAsync(() => image.Rating == 5);
            Assert.True(history.Undo.CanExecute());
            Assert.False(history.Redo.CanExecute());

            history.Undo.Execute();
            await CatalogueFixture.WaitUntilAsync(() => image.Rating == 0);
            // One undo empties the history again, while the rating step stays available for Redo.
            Assert.False(history.Undo.CanExecute());
            history.Redo.Execute();
            await CatalogueFixture.WaitUntilAsync(() => image.Rating == 5);
            // CloseAsync waits for the pending database writes, so the reopened catalogue reads
            // the rating that Redo restored.
            await catalogue.CloseAsync();

            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(5, reopened.Image(Path.Combine(folder, "a.png")).Rating);
            // Nothing was written after reopening, so Dispose alone closes it.
            reopened.Dispose();
        }

        [Fact]
        public async Task SelectedImages_BecomeAnAlbum_AndAVirtualCopy_AndTheSelectedFolderGetsASubfolder()
        {
            var (catalogue, gallery, commands) = await OpenAsync();
            var folder = catalogue.MakeFolder("Trip", "a.png", "b.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var images = new[] { "a.png", "b.png" }.Select(x => catalogue.Image(Path.Combine(folder, x))).ToList();
            // Constructed before the virtual-copy command runs over the same gallery; the instance
            // is not kept.
            _ = new AttributesManager(new Main(catalogue), gallery);
            // With both images multiselected, CreateCollection makes one album of two, as the wait
            // on the root collection checks.
            gallery.AddImagesToMultiselectedCollection(images);

            commands.NodeCommands.CreateCollection.Execute(null);
            // Clearing the multiselection leaves only images[0] selected, so the virtual copy is
            // made of that image alone.
            gallery.ClearMultiselectedModels();
            gallery.SelectImage(images[0]);
            commands.AttributesCommands.CreateVirtualCopyCommand.Execute();
            // The subfolder is created under the current node, so the folder is made current
            // first.
            catalogue.Nodes.NodeNavigator.SetCurrentNode(catalogue.Folder(folder));
            commands.NodeCommands.CreateSubFolder.Execute();

            // The new subfolder is visible at once, while the image counts below only settle in
            // the background and are polled.
            Assert.NotNull(catalogue.Folder(Path.Combine(folder, "New Folder")));
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Folder(folder).Images.Count() == 3);
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Nodes.RootCollection.Children.SingleOrDefault()?.Images.Count == 2);
            await catalogue.CloseAsync();
            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(2, reopened.Nodes.RootCollection.Children.Single().Images.Count);
            // The folder holds three images after the copy; the two a.png names show the virtual
            // copy keeps its source's file name.
            Assert.Equal(new[] { "a.png", "a.png", "b.png" }, reopened.Folder(folder).Images.Select(x => x.GetFileName()).OrderBy(x => x));
            reopened.Dispose();
        }

        [Fact]
        public async Task AVideo_ComesIntoTheCatalogueAsAVideo_AndOpensInTheVideoView()
        {
            var (catalogue, gallery, _) = await OpenAsync();
            var folder = catalogue.MakeFolder("Clips", "a.png");
            // The clip file is 64 zero bytes, not a real video; the assertions below rest only on
            // how import classifies the file.
            File.WriteAllBytes(Path.Combine(folder, "clip.mp4"), new byte[64]);
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);

            var video = catalogue.Image(Path.Combine(folder, "clip.mp4"));
            Assert.True(video.IsVideo);
            Assert.False(catalogue.Image(Path.Combine(folder, "a.png")).IsVideo);
            gallery.SelectImage(video);
            _files.Open.Execute();
            // A selected video opens in the video view and no composer is built for it.
            _navigation.Verify(x => x.NavigateToModuleAsync(NavigationToViewEnum.ExportOnlyVideo), Times.Once);
            _composers.Verify(x => x.CreateImageComposer(It.IsAny<IDAMImageModel>(), It.IsAny<IDAMCatalogPathsProvider>(), It.IsAny<Common.Core.Interfaces.ICacheManager>(),
                It.IsAny<CancellationToken>(), It.IsAny<bool>()), Times.Never);
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task DraggedImageFiles_AreOpenedIntoTheCatalogue_WithTheirFolder_AndTheFirstIsSelected()
        {
            var (catalogue, gallery, commands) = await OpenAsync();
            var folder = catalogue.MakeFolder("Loose", "a.png", "b.png", "c.png");
            // Only a and b of the three files are passed; missing.png does not exist and c.png is
            // left out, so the folder should end with exactly a and b.
            var opened = new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png"), Path.Combine(folder, "missing.png") };

            commands.DamFilesCommands.OpenDraggedImages.Execute(opened.ToList());

            // The open runs in the background; selection of the first existing path marks it done.
            await CatalogueFixture.WaitUntilAsync(() => gallery.CurrentSelectedModel != null);
            Assert.Equal(opened[0], gallery.CurrentSelectedModel.GetImagePath());
            Assert.Equal(new[] { "a.png", "b.png" }, catalogue.Folder(folder).Images.Select(x => Path.GetFileName(x.GetImagePath())).OrderBy(x => x));
            var model = new OpenImagesModel(new Main(catalogue), gallery, Mock.Of<INavigationManager>(), Mock.Of<IDialogCreator>());
            // A list naming only a file that does not exist opens nothing.
            Assert.Empty(await model.OpenImagesAsync(new[] { Path.Combine(_root, "none.png") }));
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task ADraggedFolder_IsAddedToTheCatalogue_WithItsImages()
        {
            var (catalogue, _, commands) = await OpenAsync();
            var folder = catalogue.MakeFolder("Dropped", "a.png", "b.png");

            commands.DamFilesCommands.OpenDraggedImages.Execute(new List<string> { folder });

            await CatalogueFixture.WaitUntilAsync(() => catalogue.Folder(folder)?.Images.Count() == 2);
            // The dropped folder is added directly under the root folder, not nested deeper.
            Assert.Same(catalogue.Nodes.RootFolder, catalogue.Folder(folder).Parent);
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task Open_BuildsTheSelectedImagesComposer_ShowsTheEditor_AndKeepsTheImageForTheNextStart()
        {
            var (catalogue, gallery, _) = await OpenAsync();
            var folder = catalogue.MakeFolder("Edit", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var image = catalogue.Image(Path.Combine(folder, "a.png"));
            var selected = new List<IDAMImageModel>();
            var selection = EventContainer.EventInstance.EventAggregator.GetEvent<SelectedImageModelChanged>();
            // Prism's filter keeps only events for this image; the publisher-thread option runs
            // the handler during Publish, so the list is complete when the commands return.
            var token = selection.Subscribe(x => selected.Add(x.SelectedModel), ThreadOption.PublisherThread, true, x => x.SelectedModel == image);

            // With no image selected, Open does nothing, so no navigation happens.
            _files.Open.Execute();
            _navigation.Verify(x => x.NavigateToModuleAsync(It.IsAny<NavigationToViewEnum>()), Times.Never);
            gallery.SelectImage(image);
            _files.Open.Execute();

            selection.Unsubscribe(token);
            // Exactly one selection event for the image was published across the select and the
            // open.
            Assert.Equal(new[] { image }, selected);
            _composers.Verify(x => x.CreateImageComposer(image, It.IsAny<IDAMCatalogPathsProvider>(), It.IsAny<Common.Core.Interfaces.ICacheManager>(), It.IsAny<CancellationToken>(), false), Times.Once);
            _navigation.Verify(x => x.NavigateToModuleAsync(NavigationToViewEnum.Develop), Times.Once);
            // The opened image's Guid is stored in the settings for the next start.
            Assert.Equal(image.Guid, SettingsProvider.DAMSettings.SelectedDocumentGuid);
            await catalogue.CloseAsync();
        }

        /// <summary>
        /// Switching the right panel switches which history Undo and Redo use: Edit for the
        /// editor's, Library turns Undo off in these tests.
        /// </summary>
        private static void ShowPanel(NavigationToViewRightPanelEnum panel) =>
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(panel);

        /// <summary>
        /// An image opened by the engine stand-in, behind the composer the editor has open.
        /// </summary>
        private MiplComposer OpenInEditor(string image)
        {
            // The composer is made through the registered composer factory and cast, so the test
            // can read crop and layers straight from it.
            var engine = (MiplComposer)new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            var composer = new Mock<IImageComposer>();
            // Crop reads and writes on the mocked composer pass through to the engine composer, so
            // the command manager's turns and flips change the engine's crop.
            composer.Setup(x => x.GetFinalCropDescription()).Returns(engine.GetCropDescription);
            composer.Setup(x => x.SetCropDescription(It.IsAny<ICropAdjustment>())).Callback<ICropAdjustment>(engine.SetCropDescription);
            composer.Setup(x => x.StoreErase()).Returns(engine.StoreErase);
            composer.Setup(x => x.RestoreErase(It.IsAny<string>())).Callback<string>(engine.RestoreErase);
            // Every edit the commands record is put into the shared history, which the editor's
            // Undo and Redo then replay.
            composer.Setup(x => x.RecordEditAction(It.IsAny<Func<Task>>(), It.IsAny<Func<Task>>()))
                .Callback<Func<Task>, Func<Task>>((redo, undo) => _history.RecordAction(redo, undo));
            _composerStorage.Setup(x => x.CurrentImageComposer).Returns(composer.Object);
            // Showing the Edit panel is what makes the history commands act on the editor's
            // history.
            ShowPanel(NavigationToViewRightPanelEnum.Edit);
            return engine;
        }

        [Fact]
        public async Task InTheEditor_TurnsAndFlipsGoToTheComposersCrop_AndUndoAndRedoTakeThemBackAndForth()
        {
            var (catalogue, _, commands) = await OpenAsync();
            var engine = OpenInEditor(Path.Combine(catalogue.MakeFolder("Edit", "a.png"), "a.png"));
            (double, bool) Crop() => (engine.GetCropDescription().CropAngle, engine.GetCropDescription().FlipH);

            _images.RotateRight.Execute();
            var crop = engine.GetCropDescription();
            // The 64 by 64 test image keeps a 64 by 64 crop centred at 32,32 after a quarter turn.
            Assert.Equal((90.0, new IntSize(64, 64), new IntPoint(32, 32)), (crop.CropAngle, crop.CropSize, crop.CropCenter));
            _images.FlipHorizontal.Execute();
            _images.RotateRight.Execute();
            // Three steps were recorded: turn, flip, turn; after them the crop reads angle 0 and
            // flipped, and Redo is off at the head of the history.
            Assert.Equal((0.0, true), Crop());
            Assert.False(commands.DamHistoryCommands.Redo.CanExecute());

            commands.DamHistoryCommands.Undo.Execute();
            commands.DamHistoryCommands.Undo.Execute();
            // Two undos take back the last turn and the flip, leaving only the first turn.
            Assert.Equal((90.0, false), Crop());
            commands.DamHistoryCommands.Redo.Execute();
            Assert.Equal((90.0, true), Crop());
            // Redo brought back the flip; the last turn is still waiting to be redone.
            Assert.True(commands.DamHistoryCommands.Redo.CanExecute());
            ShowPanel(NavigationToViewRightPanelEnum.Library);
            // In the Library panel, Undo is off even though the editor history still holds steps.
            Assert.False(commands.DamHistoryCommands.Undo.CanExecute());
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task InTheEditor_UndoTakesBackTheEraseToolsStep_ThenWithTheToolsHistoryEmptyTheTurn()
        {
            var (catalogue, _, commands) = await OpenAsync();
            var engine = OpenInEditor(Path.Combine(catalogue.MakeFolder("Erase", "a.png"), "a.png"));
            // The engine composer opens the image as a single layer, whose erase state is checked
            // directly.
            var layer = Assert.IsType<MiplLayer>(Assert.Single(engine.Layers));
            // The turn is recorded before the erase tool opens, so it sits below the tool's own
            // history.
            _images.RotateRight.Execute();
            layer.CreateEdit(new ToolDescription(new[] { "ERASE" }, "FeatheringBrush"));
            layer.BeginEraseModeOnLayer();
            // Erase steps between StartLocalHistory and FinishLocalHistory are recorded in the
            // erase tool's local history.
            _eraseHistory.StartLocalHistory();
            layer.EraseDust();
            _eraseHistory.AddEraseOperationToUndoRedo();
            Assert.False(layer.GetCurrentEditHasDefaultParameters());

            commands.DamHistoryCommands.Undo.Execute();
            Assert.Empty(layer.Erased);
            Assert.True(layer.GetCurrentEditHasDefaultParameters());
            // Undo inside the tool takes back only the erase step; the earlier turn stays.
            Assert.Equal(90.0, engine.GetCropDescription().CropAngle);

            // Erased again, the tool closes: its visit is one step before the turn.
            layer.EraseDust();
            _eraseHistory.AddEraseOperationToUndoRedo();
            _eraseHistory.AddVisitOperation();
            layer.FinishEraseMode();
            _eraseHistory.FinishLocalHistory();
            Assert.Single(layer.Erased);
            commands.DamHistoryCommands.Undo.Execute();
            Assert.Empty(layer.Erased);
            Assert.True(layer.GetCurrentEditHasDefaultParameters());
            Assert.Equal(90.0, engine.GetCropDescription().CropAngle);
            commands.DamHistoryCommands.Undo.Execute();
            Assert.Equal(0.0, engine.GetCropDescription().CropAngle);
            await catalogue.CloseAsync();
        }

        /// <summary>
        /// The image gets a database state made current, so the turn is written as a further state
        /// of the image, not as an edit in the editor.
        /// </summary>
        [Fact]
        public async Task InTheCatalogue_RotateRight_WritesTheSelectedImageATurnedState()
        {
            var (catalogue, gallery, _) = await OpenAsync();
            var folder = catalogue.MakeFolder("Turn", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var image = catalogue.Image(Path.Combine(folder, "a.png"));
            var state = await catalogue.DB.CreateImageStateAsync("a.state", "", "", Guid.NewGuid().ToString(), false, "1", null, 1, null);
            image.AddStates(state.ToSingleItemList());
            image.SetCurrentState(new ImageStateArgs(state, false, true));
            gallery.SelectImage(image);

            _images.RotateRight.Execute();
            // The new state is written in the background; polling waits for its orientation to
            // read a quarter turn, after which the image holds two states.
            await CatalogueFixture.WaitUntilAsync(() => image.CurrentState.ImageOrientation == (long)ImageOrientationEnum.kMiplImageOrientationRotate90);
            Assert.Equal(2, image.States.Count);
            await catalogue.CloseAsync();
        }

        /// <summary>
        /// A start model whose loads of container, templates and assets do nothing, so
        /// CheckAppArgsAsync can run against the fixture's catalogue alone.
        /// </summary>
        private sealed class StartModel : BaseMainContentModel
        {
            public StartModel(MainContainer main, CatalogueFixture catalogue, IArgumentsProvider arguments)
                : base(main, catalogue.Paths, Mock.Of<IPluginManager>(), Mock.Of<IPluginHelper>(), arguments, null, Mock.Of<IAppSettings>(), null, null)
            {
            }

            protected override Task LoadLuminarContainerAsync(string containerPath) => Task.CompletedTask;

            protected override Task LoadTemplateCollectionAsync(string templateCollectionPath) => Task.CompletedTask;

            protected override Task LoadAssetsCollectionAsync(string assetsCollectionPath) => Task.CompletedTask;
        }

        [Fact]
        public async Task ImagesNamedAtTheStart_AreOpened_AndANonImageShowsTheUnsupportedError()
        {
            var (catalogue, gallery, _) = await OpenAsync();
            var folder = catalogue.MakeFolder("Start", "a.png", "b.png");
            var text = Path.Combine(folder, "notes.txt");
            File.WriteAllText(text, "not an image");
            var main = new Main(catalogue);
            var navigation = new Mock<INavigationManager>();
            var messages = new Mock<IMessageBox>();
            var dialogs = Mock.Of<IDialogCreator>(x => x.MessageBox == messages.Object);
            var arguments = Mock.Of<IArgumentsProvider>(x => x.AppUrlId == "app://");
            // The open-images model shares the gallery and gets its own navigation and message-box
            // mocks, so the start's effects can be checked here.
            var model = new StartModel(main, catalogue, arguments) { OpenImagesModel = new OpenImagesModel(main, gallery, navigation.Object, dialogs) };

            await model.CheckAppArgsAsync(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") });
            Assert.Equal(Path.Combine(folder, "a.png"), gallery.CurrentSelectedModel.GetImagePath());
            Assert.Equal(2, catalogue.Folder(folder).Images.Count());
            // Images named at start open in the Preset view once, with the first named image
            // selected.
            navigation.Verify(x => x.NavigateToModuleAsync(NavigationToViewEnum.Preset), Times.Once);

            await model.CheckAppArgsAsync(new[] { text });
            // A non-image file shows one error and adds nothing to the catalogue.
            messages.Verify(x => x.ShowError(It.IsAny<string>(), It.IsAny<string>()), Times.Once);
            Assert.Equal(2, catalogue.Folder(folder).Images.Count());
            await catalogue.CloseAsync();
        }
    }
}
