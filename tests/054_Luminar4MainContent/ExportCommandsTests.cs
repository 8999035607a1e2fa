/*
 * Each test gets new mocks and a fresh gallery, then builds the dialog mediator command manager
 * over the editor's file commands and the catalogue's node commands. The tests execute those
 * commands and verify the mocked export dialog, locked-tools dialog and print model. The class is
 * in the IOContainer collection because it replaces IOContainer.Instance, and xUnit runs tests
 * within one collection one at a time. The last test follows the plug-in path to the end: it
 * starts with plug-in arguments, runs Apply, then renders and writes the image into the host's
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.BatchProcessing.Models;
using Common.Core.Helpers.PathValidation;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.MiplModels;
using Common.Core.Models.Export;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Common.Plugin;
using Common.Web.Licensing;
using Luminar.Core.Logics;
using Luminar.Core.Storages;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Interfaces.Printing;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.DAM.Core.Settings;
using Luminar.UI.Interfaces;
using Luminar4.MainContent.Mediators;
using MiplWrapper;
using Moq;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.Luminar4MainContent
{
    /// <summary>
    /// The file commands that the dialog mediator binds: the exports of the gallery's selection (after
    /// the locked-tools question), print, batch processing and the plug-in's Apply.
    /// </summary>
    [Collection("IOContainer")]
    public class ExportCommandsTests
    {
        /// <summary>
        /// Every constructor argument is null; only the storage is set.
        /// </summary>
        private sealed class EditorContainer : Luminar.Core.Containers.LuminarContainer
        {
            public EditorContainer() : base(null, null, null, null, null, null, null)
            {
                LuminarStorage = new LuminarStorage();
            }
        }

        /// <summary>
        /// New for every test, because xUnit builds the class once per fact; the commands checked
        /// below belong to these two mediator containers.
        /// </summary>
        private readonly LuminarCommandMediatorContainer _commands = new LuminarCommandMediatorContainer(new EditorContainer());
        private readonly DAMCommandMediatorContainer _damCommands = new DAMCommandMediatorContainer();
        private readonly Mock<IExportDialog> _export = new Mock<IExportDialog>();
        private readonly GalleryManager _gallery = new GalleryManager();
        private readonly Mock<IDAMSettings> _settings = new Mock<IDAMSettings>();
        private readonly Mock<ILockedToolsHelper> _lockedTools = new Mock<ILockedToolsHelper>();
        private readonly Mock<ILockedToolsDialog> _lockedToolsDialog = new Mock<ILockedToolsDialog>();
        private readonly Mock<IPrintModel> _print = new Mock<IPrintModel>();

        public ExportCommandsTests()
        {
            // The export returns a completed task instead of Moq's default.
            _export.Setup(x => x.ExportSelectedImagesAsync(It.IsAny<ExportParametersType>(), It.IsAny<ExportParameters>(),
                It.IsAny<IEnumerable<IDAMImageModel>>())).Returns(Task.CompletedTask);
            // Any tool type other than Default counts as locked.
            _lockedTools.Setup(x => x.HasLockedTool(It.IsAny<ToolType>())).Returns<ToolType>(type => type != ToolType.Default);
        }

        private void CreateManager(IPluginManager pluginManager = null)
        {
            // A new program container holds the two mediator containers only while the manager is
            // being built; it is set back to null right after.
            IOContainer.Instance = new UnityContainer().RegisterInstance<IDAMCommandMediatorContainer>(_damCommands)
                .RegisterInstance<ICommonCommandMediatorContainer>(_commands);
            // The locked-tools model uses the mocked settings, helper and dialog, so a test can
            // change what they return after the manager exists.
            var lockEdits = new ExportLockEditsModel(_settings.Object, _lockedTools.Object, _lockedToolsDialog.Object, Mock.Of<IStateManager>());
            // The manager is built but not kept; the tests reach it only through the commands.
            _ = new DialogMediatorCommandManager(new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>()),
                Mock.Of<IDAMPanelsVisibilityManager>(), null, null, new Prism.Events.EventAggregator(), null, null, null, null, _export.Object, _gallery, null,
                lockEdits, _print.Object, new NavigationModel(Mock.Of<IPathsProvider>(), Mock.Of<IFiltersInfo>()), null,
                pluginManager ?? Mock.Of<IPluginManager>());
            IOContainer.Instance = null;
        }

        private void VerifyExported(Times times) =>
            _export.Verify(x => x.ExportSelectedImagesAsync(It.IsAny<ExportParametersType>(), It.IsAny<ExportParameters>(),
                It.IsAny<IEnumerable<IDAMImageModel>>()), times);

        [Fact]
        public void QuickExport_ExportsTheSelectedImagesWithoutVideos_AsJpegOfQuality80()
        {
            CreateManager();
            // With nothing selected, Export cannot run.
            Assert.False(_commands.FilesCommands.Export.CanExecute());

            var image = Mock.Of<IDAMImageModel>();
            // One photo and one video are selected, and the export must receive only the photo.
            _gallery.AddImagesToMultiselectedCollection(new[] { image, Mock.Of<IDAMImageModel>(x => x.IsVideo) });
            Assert.True(_commands.FilesCommands.Export.CanExecute());
            _commands.FilesCommands.ExportJPEG80.Execute();

            // ExportJPEG80 must pass JPEG at quality 80 and actual size, with the video filtered
            // out so the single image is the photo.
            _export.Verify(x => x.ExportSelectedImagesAsync(ExportParametersType.JPEG80,
                It.Is<ExportParameters>(p => p.FileFormat == FileFormats.JPEG && p.Quality == 80 && p.ResizeType == ResizeTypes.ActualSize),
                It.Is<IEnumerable<IDAMImageModel>>(m => m.Single() == image)), Times.Once);
        }

        [Fact]
        public void Export_OfEditsMadeWithLockedTools_AsksFirst_AndExportsOnlyWhenTheAnswerApplies()
        {
            CreateManager();
            _gallery.AddImageToMultiselectedCollection(Mock.Of<IDAMImageModel>());
            // The selection's state now reports Features, which the helper counts as locked.
            _lockedTools.Setup(x => x.GetStateLockedToolsType(It.IsAny<StateSettings>(), false)).Returns(ToolType.Features);

            // The first export only shows the question; the dialog mock neither answers nor calls
            // apply, so nothing is exported.
            _commands.FilesCommands.ExportTIFF8.Execute();
            _lockedToolsDialog.Verify(x => x.Show(LockedToolsDialogType.Export, It.IsAny<Action>(), ToolType.Features, null), Times.Once);
            VerifyExported(Times.Never());

            // Now Show calls the apply action it was handed and returns true, and the export runs.
            _lockedToolsDialog.Setup(x => x.Show(LockedToolsDialogType.Export, It.IsAny<Action>(), ToolType.Features, null))
                .Callback<LockedToolsDialogType, Action, ToolType, Action>((_, apply, _, _) => apply()).Returns(true);
            _commands.FilesCommands.ExportTIFF8.Execute();
            VerifyExported(Times.Once());

            // Set to always export without the locked tools' edits, the question is not asked again.
            _settings.Setup(x => x.AlwaysApplyWithoutProFeatureOnExport).Returns(true);
            // With the setting on, this export skips the dialog. Show stays at the two calls from
            // the earlier exports, and the export count rises from one to two.
            _commands.FilesCommands.ExportWithPreviousParameters.Execute();
            _lockedToolsDialog.Verify(x => x.Show(It.IsAny<LockedToolsDialogType>(), It.IsAny<Action>(), It.IsAny<ToolType>(), null), Times.Exactly(2));
            VerifyExported(Times.Exactly(2));
        }

        [Fact]
        public void ImportImages_WithNoCatalogueLoaded_IsUnavailable()
        {
            CreateManager();
            // No catalogue is loaded in this setup.
            Assert.False(_damCommands.NodeCommands.ImportImages.CanExecute());
        }

        [Fact]
        public void Print_PrintsTheSelection_AndBatch_IsHeldByItsLicence()
        {
            CreateManager();
            // Print also needs a selection.
            Assert.False(_commands.FilesCommands.Print.CanExecute());

            _gallery.AddImageToMultiselectedCollection(Mock.Of<IDAMImageModel>());
            _commands.FilesCommands.Print.Execute();
            _print.Verify(x => x.Print(), Times.Once);

            // The licence stand-in refuses the batch processing's permission.
            Assert.False(_commands.BatchCommands.ShowBatch.CanExecute());
        }

        [Fact]
        public async Task PluginStart_Apply_WritesTheEditedImageBackToTheHostsFile()
        {
            // A fresh temporary folder holds a 64 by 48 PNG that serves as the host's file.
            string host = Path.Combine(Directory.CreateTempSubdirectory("plugin-tests").FullName, "host.png");
            CatalogueFixture.WritePng(host, 64, 48);
            var plugin = new PluginManager();
            // The path alone leaves plug-in mode off; initializing again with -plugin turns it on
            // and records the plug-in and the host's path.
            plugin.Initialize(new[] { host });
            Assert.False(plugin.IsPluginMode);
            plugin.Initialize(new[] { "-plugin", "WindowsExplorer", host });
            Assert.True(plugin.IsPluginMode);
            Assert.Equal(PluginEnum.WindowsExplorer, plugin.CurrentPlugin);
            Assert.Equal(host, plugin.OriginalImagePath);

            CreateManager(plugin);
            // Apply is off until an image is selected.
            Assert.False(_commands.FilesCommands.ExportToPlugin.CanExecute());
            var image = Mock.Of<IDAMImageModel>();
            _gallery.SelectImage(image);
            ExportParameters parameters = null;
            // Catches the parameters Apply passes to the export in plug-in mode, for the selected
            // image only.
            _export.Setup(x => x.ExportSelectedImagesAsync(ExportParametersType.ExportLuminar, It.IsAny<ExportParameters>(),
                    It.Is<IEnumerable<IDAMImageModel>>(m => m.Single() == image)))
                .Callback<ExportParametersType, ExportParameters, IEnumerable<IDAMImageModel>>((_, p, _) => parameters = p).Returns(Task.CompletedTask);

            _commands.FilesCommands.ExportToPlugin.Execute();

            // Apply asks for PNG at actual size with plug-in mode set.
            Assert.Equal((FileFormats.PNG, ResizeTypes.ActualSize, true), (parameters.FileFormat, parameters.ResizeType, parameters.IsPluginMode));

            // The export in plug-in mode: the plug-in's path validator gives the host's file, the
            // composer renders the image and the export writes it there.
            Assert.True(new PluginPathValidator(Mock.Of<IDialogCreator>(), plugin).ValidatePath(parameters.ExportFilePath, out var path, true));
            // The validated path replaces the one Apply set before the image is written.
            parameters.ExportFilePath = path;
            // A composer built only for export from the host's file; the using declaration
            // disposes it when the test ends.
            using var composer = new MiplComposerFactory().CreateComposerOnlyForExport(host, null, null, null, null, true, "guid");
            var rendered = new TaskCompletionSource<IExportImageInfo>();
            // Subscribed before GenerateDataForExport so the result is not missed; TrySetResult
            // keeps a second raise from throwing.
            composer.ExportRequested += info => rendered.TrySetResult(info);
            // Asks for a 32 by 24 render of the 64 by 48 image.
            composer.GenerateDataForExport(new IntSize(32, 24), false, false);
            var exporter = new ImageExporter(null, new ImageWriterWrapper());
            // Waits at most 20 seconds for the render; WaitAsync throws a TimeoutException if it
            // never comes, which fails the test.
            exporter.Export(await rendered.Task.WaitAsync(TimeSpan.FromSeconds(20)), parameters);

            Assert.Null(exporter.ExportError);
            // The host's file now reads as 32 by 24, so the export overwrote it in place.
            Assert.Equal(new System.Drawing.Size(32, 24), MiplImageReader.GetImageSize(host));
        }
    }
}
