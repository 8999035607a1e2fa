/*
 * Exercises export from a rendered image down to the file on disk. ExportImageService writes
 * queued images and reports back through a callback, and ExportService drives a plugin-mode DNG
 * export through an image composer whose events are raised on cue. PathValidator settles clashes
 * with existing files through the overwrite dialog, and WatermarkService turns signature settings
 * into the composer's watermark call. Rendered builds the pixel buffer the export reads and keeps
 * it pinned in _pixels until Dispose, and ExportAsync waits for the queue's completion callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Helpers.PathValidation;
using Common.Core.Interfaces;
using Common.Core.MiplModels;
using Common.Core.Models.Export;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.DataModels;
using Luminar.UI.Interfaces;
using Luminar.UI.Managers;
using Luminar.UI.Services;
using MiplWrapper;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// Writing rendered images to files, the existing-file rule and the signature's placement.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// A temp folder for each test, holding every exported and pre-existing file.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("export-tests").FullName;
        /// <summary>
        /// One pinned buffer is held at a time; the tests here each render once.
        /// </summary>
        private GCHandle _pixels;

        public void Dispose()
        {
            // Freed only if Rendered ran, because a default handle is not allocated.
            if (_pixels.IsAllocated) _pixels.Free();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// A rendered image of the given size, as the engine hands it to the export (BGRA rows).
        /// </summary>
        private IExportImageInfo Rendered(int width, int height, WrapRenderResultStatusEnum status = WrapRenderResultStatusEnum.OK)
        {
            // Four bytes per pixel with rows packed without padding, which matches a RawStride of
            // width times 4.
            var bytes = new byte[width * height * 4];
            // Every fourth byte is alpha at 255, and the rest are i*7 cut to a byte, so i=1 gives
            // 7 and i=40 gives 280-256=24.
            for (var i = 0; i < bytes.Length; i++) bytes[i] = (byte)(i % 4 == 3 ? 255 : i * 7);
            // Pinned so that the address returned by GetImageData stays valid while the writer
            // reads it.
            _pixels = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var image = new Mock<ICommonImageInfo>();
            image.Setup(x => x.GetImageData()).Returns(_pixels.AddrOfPinnedObject());
            image.Setup(x => x.Size).Returns(new IntSize(width, height));
            image.Setup(x => x.RawStride).Returns(width * 4);
            // The export sees only the render status and the image; the status lets a test make
            // the render fail.
            return Mock.Of<IExportImageInfo>(x => x.GetRenderResultStatus() == status && x.GetExportedImage() == image.Object);
        }

        private static async Task<ExportImageDataModel> ExportAsync(ExportImageService service, IExportImageInfo info, ExportParameters parameters)
        {
            // Completed by the data model's callback once the queue is done with the image,
            // whether it was saved or not.
            var done = new TaskCompletionSource<bool>();
            var provider = Mock.Of<IExportInformationProvider>(x => x.OriginalImageGuid == "guid-1" && x.ExportFileName == "photo");
            var data = new ExportImageDataModel(info, provider, parameters, CancellationToken.None, false, () => done.TrySetResult(true));
            service.AddImageToExportQueue(data);
            // Waits at most 20 seconds, so a queue that never calls back fails the test instead of
            // hanging it.
            Assert.True(await Task.WhenAny(done.Task, Task.Delay(20000)) == done.Task);
            return data;
        }

        [Theory]
        [InlineData(FileFormats.JPEG, "photo.jpg", new byte[] { 0xFF, 0xD8 })]
        [InlineData(FileFormats.PNG, "photo.png", new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' })]
        public async Task ExportQueue_WritesTheRenderedImage_InTheAskedFormatAndSize(FileFormats format, string name, byte[] magic)
        {
            var service = new ExportImageService(Mock.Of<IApplicationInfo>(), new ImageWriterWrapper(), Mock.Of<IPluginManager>());
            string exportedGuid = null;
            service.ImageExported += (guid, _) => exportedGuid = guid;
            // The full output path is given, including an out subfolder that does not exist yet.
            var parameters = new ExportParameters { FileFormat = format, ExportFilePath = Path.Combine(_root, "out", name) };

            var data = await ExportAsync(service, Rendered(48, 32), parameters);

            var path = Path.Combine(_root, "out", name);
            Assert.True(data.IsSaved);
            Assert.Equal("guid-1", exportedGuid);
            // Only the leading bytes given for the format are compared; the size is read back from
            // the written file.
            Assert.Equal(magic, File.ReadAllBytes(path)[..magic.Length]);
            Assert.Equal(new System.Drawing.Size(48, 32), MiplImageReader.GetImageSize(path));
        }

        [Fact]
        public async Task ExportQueue_ImageNotRendered_WritesNothingAndIsNotSaved()
        {
            var service = new ExportImageService(Mock.Of<IApplicationInfo>(), new ImageWriterWrapper(), Mock.Of<IPluginManager>());
            var parameters = new ExportParameters { FileFormat = FileFormats.PNG, ExportFilePath = Path.Combine(_root, "failed.png") };

            // A render error must stop the write but still call the callback, or ExportAsync would
            // time out.
            var data = await ExportAsync(service, Rendered(8, 8, WrapRenderResultStatusEnum.RENDER_ERROR), parameters);

            Assert.False(data.IsSaved);
            Assert.False(File.Exists(parameters.ExportFilePath));
        }

        private sealed class Catalogues : MainContainer
        {
            /// <summary>
            /// Its Current is a LuminarContainer in which every dependency except this main
            /// container is null.
            /// </summary>
            public Catalogues() : base(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>()) =>
                Current = new LuminarContainer(this, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                    null, null, null, null, null, null, null);
        }

        [Fact]
        public async Task PluginDngExportOfTwoImages_WritesEachToItsCheckedPath_AndEndsThoughTheSavesFail()
        {
            var catalogues = new Catalogues();
            // Sets ImageUpdatingManager through reflection on the current catalogue container,
            // giving the export an importing manager to call.
            typeof(LuminarContainer).GetProperty(nameof(LuminarContainer.ImageUpdatingManager)).SetValue(catalogues.Current, Mock.Of<IImageImportingManager>());
            var info = Rendered(8, 8);
            var composer = new Mock<IImageComposer>();
            // Asking the composer for export data raises ExportRequested with the rendered image.
            composer.Setup(x => x.GenerateDataForExport(It.IsAny<IntSize>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<CancellationTokenSource>(), It.IsAny<SharpenTypes>()))
                .Raises(x => x.ExportRequested += null, info);
            // The DNG write reports failure through ExportStatusRequested, with false and an empty
            // message.
            composer.Setup(x => x.ExportCurrentImageToDNG(It.IsAny<string>(), It.IsAny<int>(), It.IsAny<CancellationTokenSource>()))
                .Raises(x => x.ExportStatusRequested += null, false, string.Empty);
            var composers = new Mock<IImageComposerCreator>();
            // Every composer the creator makes is this same one.
            composers.SetReturnsDefault(composer.Object);
            var dng = FileFormats.Dng.ToString();
            // a and b already exist as DNG files, so both export targets clash.
            File.WriteAllText(Path.Combine(_root, "a." + dng), "old");
            File.WriteAllText(Path.Combine(_root, "b." + dng), "old");
            // One keep-both answer applied to all clashes, so both files get the (1) suffix from a
            // single dialog.
            var dialog = Mock.Of<IFileOverwriteDialog>(x => x.ShowDialog(It.IsAny<string>(), true) == (FileOverwriteEnum.NotOverwrite | FileOverwriteEnum.ApplyToAll));
            var service = new ExportService(Mock.Of<IPluginManager>(x => x.IsPluginMode), Mock.Of<IPluginHelper>(),
                new PathValidator(Mock.Of<IDialogCreator>(x => x.FileOverwriteDialog == dialog)),
                new ExportImageService(Mock.Of<IApplicationInfo>(), new ImageWriterWrapper(), Mock.Of<IPluginManager>()), catalogues,
                Mock.Of<IDAMPathsProvider>(), new EventAggregator(), composers.Object, Mock.Of<IImageComposerStorage>(), Mock.Of<INavigationManager>(),
                Mock.Of<IDialogCreator>(), Mock.Of<IApplicationInfo>(), Mock.Of<IWatermarkService>());
            // The source names end in .png, yet the outputs take the name without its extension
            // plus the DNG extension.
            var images = new[] { "a", "b" }.Select(name => Mock.Of<IDAMImageModel>(x => x.Guid == name && x.GetFileName() == name + ".png")).ToList();

            var export = service.ExportSelectedImagesAsync(ExportParametersType.Parameters,
                new ExportParameters { FileFormat = FileFormats.Dng, ExportFileDirectoryPath = _root }, images);

            // The export must finish within 20 seconds even though every DNG save reported
            // failure.
            Assert.True(await Task.WhenAny(export, Task.Delay(20000)) == export);
            // Each image is written once, to its renamed path, with 0 passed as the second
            // argument.
            composer.Verify(x => x.ExportCurrentImageToDNG(Path.Combine(_root, "a (1)." + dng), 0, It.IsAny<CancellationTokenSource>()), Times.Once);
            composer.Verify(x => x.ExportCurrentImageToDNG(Path.Combine(_root, "b (1)." + dng), 0, It.IsAny<CancellationTokenSource>()), Times.Once);
        }

        [Fact]
        public void ExistingFile_AsksOnce_ThenOverwritesKeepsBothOrSkips()
        {
            var existing = Path.Combine(_root, "photo.jpg");
            File.WriteAllText(existing, "old");
            var dialog = new Mock<IFileOverwriteDialog>();
            var validator = new PathValidator(Mock.Of<IDialogCreator>(x => x.FileOverwriteDialog == dialog.Object));

            // The dialog is asked with the file name only and false, since CanApplyToAll is not
            // set on this validator.
            dialog.Setup(x => x.ShowDialog("photo.jpg", false)).Returns(FileOverwriteEnum.Overwrite);
            Assert.True(validator.ValidatePath(existing, out var overwritten, false));
            Assert.Equal(existing, overwritten);

            dialog.Setup(x => x.ShowDialog("photo.jpg", false)).Returns(FileOverwriteEnum.NotOverwrite);
            Assert.True(validator.ValidatePath(existing, out var kept, false));
            // Keep both: the new file gets a numbered name, photo (1).jpg.
            Assert.Equal(Path.Combine(_root, "photo (1).jpg"), kept);

            dialog.Setup(x => x.ShowDialog("photo.jpg", false)).Returns(FileOverwriteEnum.Cancel);
            // Cancel makes validation fail, so nothing should be written.
            Assert.False(validator.ValidatePath(existing, out _, false));

            // A path with no existing file passes without asking, which makes three dialogs in
            // all.
            Assert.True(validator.ValidatePath(Path.Combine(_root, "new.jpg"), out _, false));
            dialog.Verify(x => x.ShowDialog(It.IsAny<string>(), It.IsAny<bool>()), Times.Exactly(3));
        }

        [Fact]
        public void ExistingFiles_AnswerForAll_IsKeptUntilReset()
        {
            var existing = Path.Combine(_root, "photo.jpg");
            File.WriteAllText(existing, "old");
            var dialog = new Mock<IFileOverwriteDialog>();
            dialog.Setup(x => x.ShowDialog("photo.jpg", true)).Returns(FileOverwriteEnum.Overwrite | FileOverwriteEnum.ApplyToAll);
            // With CanApplyToAll set, the dialog is asked with true so that it offers the for-all
            // choice.
            var validator = new PathValidator(Mock.Of<IDialogCreator>(x => x.FileOverwriteDialog == dialog.Object)) { CanApplyToAll = true };

            Assert.True(validator.ValidatePath(existing, out _, false));
            // The second clash is answered from the remembered overwrite-for-all, without a
            // dialog.
            Assert.True(validator.ValidatePath(existing, out _, false));
            dialog.Verify(x => x.ShowDialog(It.IsAny<string>(), It.IsAny<bool>()), Times.Once);

            // Clears the remembered answer, so the next clash asks again.
            validator.ResetToDefault();
            validator.ValidatePath(existing, out _, false);
            dialog.Verify(x => x.ShowDialog(It.IsAny<string>(), It.IsAny<bool>()), Times.Exactly(2));
        }

        [Theory]
        [InlineData(SignatureAlignments.TopLeft, WatermarkPosition.TopLeft)]
        [InlineData(SignatureAlignments.MiddleCenter, WatermarkPosition.MiddleCenter)]
        public void ImageSignature_IsPlacedAtItsAlignment_WithItsSizeAndInsets(SignatureAlignments alignment, WatermarkPosition position)
        {
            // The signature image sits in the default signatures folder; the settings name it by
            // file name only, and the service finds it there.
            var signatures = Path.Combine(_root, "Signatures");
            Directory.CreateDirectory(signatures);
            // The content is not an image, because the composer call is only verified and never
            // run.
            File.WriteAllText(Path.Combine(signatures, "logo.png"), "png");
            var service = new WatermarkService(Mock.Of<IPathsProvider>(x => x.GetDefaultSignaturesFolderPath() == signatures));
            var composer = new Mock<IImageComposer>();
            var settings = new SignatureSettings
            {
                IsEnabled = true, SignatureType = SignatureTypes.Image, ImagePath = "logo.png",
                Alignment = alignment, Size = 50, InsetHorizontal = 100, InsetVertical = 0
            };

            service.Apply(composer.Object, settings);

            // A size of 50 must arrive as 22.5, a horizontal inset of 100 as 20 and a vertical
            // inset of 0 as 0, and the alignment must map to the matching watermark position.
            composer.Verify(x => x.AddImageWatermark(Path.Combine(signatures, "logo.png"), It.Is<WatermarkSettings>(s =>
                s.Position == position && s.Size == 22.5f && s.InsetHorizontal == 20f && s.InsetVertical == 0f)));
        }

        [Fact]
        public void Signature_DisabledOrItsImageMissing_RemovesTheWatermark()
        {
            var service = new WatermarkService(Mock.Of<IPathsProvider>());
            var composer = new Mock<IImageComposer>();

            service.Apply(composer.Object, new SignatureSettings { IsEnabled = false });
            // A signature image path that does not exist is handled like a disabled signature.
            service.Apply(composer.Object, new SignatureSettings { IsEnabled = true, SignatureType = SignatureTypes.Image, ImagePath = Path.Combine(_root, "none.png") });

            // Removal is the watermark call with an empty path and default settings, made once for
            // each case.
            composer.Verify(x => x.AddImageWatermark(string.Empty, default(WatermarkSettings)), Times.Exactly(2));
        }
    }
}
