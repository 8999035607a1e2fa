using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Files.Export;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Common.Web.Licensing;
using Luminar.Core.Logics;
using Luminar.Core.Storages;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.UI.Interfaces;
using Luminar4.MainContent.Mediators;
using Moq;
using Unity;
using Xunit;

namespace Tests.Luminar4MainContent
{
    /// <summary>
    /// The file commands' export of the gallery's selection, as the dialog mediator binds it.
    /// </summary>
    [Collection("IOContainer")]
    public class ExportCommandsTests
    {
        private sealed class EditorContainer : Luminar.Core.Containers.LuminarContainer
        {
            public EditorContainer() : base(null, null, null, null, null, null, null)
            {
                LuminarStorage = new LuminarStorage();
            }
        }

        [Fact]
        public void QuickExport_ExportsTheSelectedImagesWithoutVideos_AsJpegOfQuality80()
        {
            var commands = new LuminarCommandMediatorContainer(new EditorContainer());
            IOContainer.Instance = new UnityContainer().RegisterInstance<IDAMCommandMediatorContainer>(new DAMCommandMediatorContainer())
                .RegisterInstance<ICommonCommandMediatorContainer>(commands);
            var export = new Mock<IExportDialog>();
            export.Setup(x => x.ExportSelectedImagesAsync(It.IsAny<ExportParametersType>(), It.IsAny<ExportParameters>(),
                It.IsAny<IEnumerable<IDAMImageModel>>())).Returns(Task.CompletedTask);
            var gallery = new GalleryManager();
            _ = new DialogMediatorCommandManager(new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>()),
                Mock.Of<IDAMPanelsVisibilityManager>(), null, null, new Prism.Events.EventAggregator(), null, null, null, null, export.Object, gallery, null);
            IOContainer.Instance = null;
            Assert.False(commands.FilesCommands.Export.CanExecute());

            var image = Mock.Of<IDAMImageModel>();
            gallery.AddImagesToMultiselectedCollection(new[] { image, Mock.Of<IDAMImageModel>(x => x.IsVideo) });
            Assert.True(commands.FilesCommands.Export.CanExecute());
            commands.FilesCommands.ExportJPEG80.Execute();

            export.Verify(x => x.ExportSelectedImagesAsync(ExportParametersType.JPEG80,
                It.Is<ExportParameters>(p => p.FileFormat == FileFormats.JPEG && p.Quality == 80 && p.ResizeType == ResizeTypes.ActualSize),
                It.Is<IEnumerable<IDAMImageModel>>(m => m.Single() == image)), Times.Once);
        }
    }
}
