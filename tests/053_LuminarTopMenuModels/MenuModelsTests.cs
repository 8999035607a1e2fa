/*
 * Each test builds a new editor document, then drives one menu model and checks the results
 * through navigation, the shared command mediators, mocked services or events on the program's
 * aggregator. Navigation decides which menu items are on: the editing screens turn them on, while
 * the gallery and crop screens turn them off. Tests that subscribe to the aggregator unsubscribe
 * at the end, because the aggregator is static and shared by every test.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Managers.Layers;
using Common.Core.Services;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.TopMenu.Models;
using MiplWrapper;
using Moq;
using Unity;
using Xunit;

namespace Tests.LuminarTopMenuModels
{
    /// <summary>
    /// The editor's menus over the open document, through the shared command managers they call.
    /// </summary>
    public class MenuModelsTests
    {
        /// <summary>
        /// The name is used for every string the step takes, so the restored file can be derived
        /// from the name alone. Only the step called Original Image is marked as the original.
        /// </summary>
        private static HistoryStepInfo Step(string name) =>
            new HistoryStepInfo(name, name, null, null, null, ImageOrientationEnum.kMiplImageOrientationNormal, name, name == "Original Image");

        /// <summary>
        /// Read anew at each use rather than kept in a field.
        /// </summary>
        private static ICommonCommandMediatorContainer Commands =>
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

        [Fact]
        public void EditMenu_UndoAndRedoFollowTheDocumentsHistory_OnlyOnEditingScreens()
        {
            var editor = new EditorTestDocument();
            var history = editor.Document.HistoryService;
            // Two steps with index 1, Exposure, as current, so one undo is possible and no redo.
            history.CreateHistory(new List<HistoryStepInfo> { Step("Original Image"), Step("Exposure") }, 1);
            var menu = new EditMenuModel(editor.Container);
            var refreshed = 0;
            // Counts the menu's refresh callbacks. The navigations to the gallery and then to
            // Edit1 each raise one, which gives 2.
            menu.CanCanUndoInHistoryChanged = () => refreshed++;

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
            // The history has a step to undo, but the gallery is not an editing screen, so undo is
            // off.
            Assert.False(menu.GetCanUndoInHistory());

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Edit1);
            Assert.True(menu.GetCanUndoInHistory());
            Assert.False(menu.GetCanRedoInHistory());
            Assert.Equal(2, refreshed);

            // Undo restores Original Image through the loader, and the recorded path is the cache
            // manager's file name for that step.
            menu.UndoInHistory();

            Assert.False(menu.GetCanUndoInHistory());
            Assert.True(menu.GetCanRedoInHistory());
            Assert.Equal(editor.Document.CacheManager.GetNameHistoryStepFile("Original Image"), editor.RestoredSteps.Single());

            menu.RedoInHistory();
            Assert.True(menu.GetCanUndoInHistory());

            // After the redo Exposure is current again, yet on the crop screen undo is off.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
            Assert.False(menu.GetCanUndoInHistory());
        }

        /// <summary>
        /// The document's flip and rotate service itself renders through the render manager, which needs WPF,
        /// so the document here holds a recording one.
        /// </summary>
        [Fact]
        public void ImageMenu_RotatesAndFlipsTheCurrentDocument_ThroughTheSharedImageCommands()
        {
            var editor = new EditorTestDocument();
            var flipRotate = new Mock<IFlipRotateImageService>();
            editor.Document.FlipRotateImageService = flipRotate.Object;
            var menu = new ImageMenuModel();
            // Available as soon as a document is current.
            Assert.True(menu.GetCanRotateCW() && menu.GetCanFlipVertical());

            // Each call goes through the shared image commands to the current document's service,
            // and each service method must be called exactly once.
            menu.RotateCW();
            menu.RotateCCW();
            menu.FlipHorizontal();
            menu.FlipVertical();

            flipRotate.Verify(service => service.RotateRight(editor.Document), Times.Once);
            flipRotate.Verify(service => service.RotateLeft(editor.Document), Times.Once);
            flipRotate.Verify(service => service.FlipHorizontal(editor.Document), Times.Once);
            flipRotate.Verify(service => service.FlipVertical(editor.Document), Times.Once);
        }

        [Fact]
        public void MaskMenu_CopiesThroughTheSharedMaskCommands_ButStaysOffWhileTheLicenceRefusesFilters()
        {
            var editor = new EditorTestDocument();
            var document = editor.Document;
            // The masks service is built from the document's own history, processing manager and
            // image storage; the layers manager gets nulls.
            document.MasksService = new MasksService(document.HistoryService, new MaskManager(document.ProcessingManager, document.ImageStorage),
                new LayersManager(null, null, null, null));
            // A layout with ID 1 and a two-byte mask gives the copy something to take.
            document.CurrentLayout = Mock.Of<ILayout>(layout => layout.ID == 1 && layout.Mask == new List<byte> { 1, 2 });
            var menu = new MaskMenuModel();
            var changed = 0;
            menu.EnabledMaskChanged = () => changed++;

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Edit2);
            // Navigating to Edit2 raises the enabled-mask callback once.
            Assert.Equal(1, changed);
            // The menu reports copy as off, yet the CopyMask call below still runs the command,
            // after which the shared paste command can execute.
            Assert.False(menu.GetCanCopyMask());
            Assert.False(Commands.MaskCommands.PasteMask.CanExecute());

            menu.CopyMask();

            Assert.True(Commands.MaskCommands.PasteMask.CanExecute());
            // The menu's paste stays off although the command itself could run.
            Assert.False(menu.GetCanPasteMask());
        }

        [Fact]
        public void FileMenu_OffersExportAndPrintOnEditingScreens_AndExportOpensTheExportDialog()
        {
            // Created only for what it registers: the current document and the mediators.
            new EditorTestDocument();
            var menu = new FileMenuModel();
            var exports = 0;
            var aggregator = EventContainer.EventInstance.EventAggregator;
            System.Action onExport = () => exports++;
            // A named delegate is subscribed, so the same delegate can be passed to Unsubscribe at
            // the end.
            aggregator.GetEvent<OpenExportDialog>().Subscribe(onExport);

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Edit3);
            Assert.True(menu.GetCanExecuteDocumentCommand());

            menu.Export();
            // Print raises no OpenExportDialog, and only Export does, so the count is 1.
            menu.Print();
            Assert.Equal(1, exports);

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
            // Back in the gallery, the document commands are off again.
            Assert.False(menu.GetCanExecuteDocumentCommand());
            aggregator.GetEvent<OpenExportDialog>().Unsubscribe(onExport);
        }

        [Fact]
        public void FileMenu_PluginInstall_OpensTheInstallWindowOfTheUserInterface()
        {
            new EditorTestDocument();
            var dialogs = new Mock<IPluginDialogCreator>();
            // Registered in the program's container before the menu is created.
            IOContainer.Instance.RegisterInstance(dialogs.Object);
            var menu = new FileMenuModel();

            Assert.True(menu.GetCanShowPluginInstallView());
            menu.ShowPluginInstallView();

            dialogs.Verify(creator => creator.ShowInstallWindow(), Times.Once);
        }

        [Fact]
        public void FiltersAndLayersMenus_SendTheirCommandsToThePanels_ButStayOffWhileTheLicenceRefusesFilters()
        {
            new EditorTestDocument();
            var filters = new FiltersMenuModel(null);
            var layers = new LayersMenuModel();
            var aggregator = EventContainer.EventInstance.EventAggregator;
            var received = new List<string>();
            System.Action onReset = () => received.Add("reset");
            System.Action onPreset = () => received.Add("preset");
            aggregator.GetEvent<ResetAll>().Subscribe(onReset);
            aggregator.GetEvent<CreateNewPreset>().Subscribe(onPreset);

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Edit1);
            // On Edit1 the filter and layer items still stay off.
            Assert.False(filters.GetCanExecuteFiltersCommand());
            Assert.False(filters.GetCanResetAll());
            Assert.False(layers.GetCanAddMergeAllLayer());

            // ResetAll and CreatePreset publish their events even while the menu reports them off,
            // and they arrive in call order: reset, then preset.
            filters.ResetAll();
            filters.CreatePreset();
            Assert.Equal(new[] { "reset", "preset" }, received);
            aggregator.GetEvent<ResetAll>().Unsubscribe(onReset);
            aggregator.GetEvent<CreateNewPreset>().Unsubscribe(onPreset);
        }
    }
}
