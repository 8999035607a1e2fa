/*
 * Checks that a share's export finishes and writes a JPEG file even when the composer raises its
 * export event inside the call that starts the render. The private Share subclass exposes the
 * protected ExportImageAsync with fixed arguments. The test pins an 8×8 pixel buffer and hands its
 * address to a mocked image. It wires mocks so that the creator returns the composer and the
 * composer returns that image through the event. Dispose frees the pin and deletes the temp
 * folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.MiplModels;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.DAM.Infrastructure.Interfaces;
using MiplWrapper;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// A share's export of a gallery image through its composer into a JPEG file.
    /// </summary>
    public class ShareExportTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp folder, which Dispose deletes with everything in
        /// it.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("share-export-").FullName;
        /// <summary>
        /// Kept as a field so the pin lasts until Dispose: the mocked image only hands out the
        /// buffer's address, so the buffer must not move while the export reads it.
        /// </summary>
        private GCHandle _pixels;

        public void Dispose()
        {
            // Dispose also runs when the test fails before Alloc, and freeing a handle that was
            // never allocated throws.
            if (_pixels.IsAllocated) _pixels.Free();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The base gets mocks for most of its dependencies, null first, and a real
        /// ImageWriterWrapper, so a file really lands on disk.
        /// </summary>
        private sealed class Share : BaseShareModel
        {
            public Share(IImageComposerCreator composerCreator)
                : base(null, Mock.Of<IApplicationInfo>(), new ImageWriterWrapper(), composerCreator, Mock.Of<IImageComposerStorage>(), Mock.Of<IToolsLocker>())
            {
            }

            protected override AnalyticsEventsEnum ShareSuccessEvent => default;

            public Task ExportAsync(string path, IDAMImageModel model, IExportInformationProvider provider) =>
                ExportImageAsync(path, model, provider, null, null, showProgress: false, useDefaultSettings: true);
        }

        [Fact]
        public async Task Export_ComposerThatAnswersAtOnce_WritesTheFileAndEnds()
        {
            // 8 × 8 pixels at 4 bytes each is 256 bytes, and the stride of 32 is one row of 8 × 4
            // bytes.
            var bytes = new byte[8 * 8 * 4];
            _pixels = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var image = Mock.Of<ICommonImageInfo>(x => x.GetImageData() == _pixels.AddrOfPinnedObject() && x.Size == new IntSize(8, 8) && x.RawStride == 32);
            var info = Mock.Of<IExportImageInfo>(x => x.GetRenderResultStatus() == WrapRenderResultStatusEnum.OK && x.GetExportedImage() == image);
            // The engine answers inside the call that starts the render.
            var composer = new Mock<IImageComposer>();
            // Raises fires ExportRequested before GenerateDataForExport returns, so the export
            // must already be listening when it asks for the render.
            composer.Setup(x => x.GenerateDataForExport(It.IsAny<IntSize>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<CancellationTokenSource>()))
                .Raises(x => x.ExportRequested += null, info);
            var creator = Mock.Of<IImageComposerCreator>(x => x.CreateComposerForGalleryImage(It.IsAny<IDAMImageModel>(), null, null) == composer.Object);
            var provider = Mock.Of<IExportInformationProvider>(x => x.OriginalImageWidth == 8 && x.OriginalImageHeight == 8);
            var path = Path.Combine(_root, "photo.jpg");

            var export = new Share(creator).ExportAsync(path, Mock.Of<IDAMImageModel>(x => x.Guid == "a"), provider);

            // If the export never ends, WhenAny returns the 10-second delay instead and
            // Assert.Same fails, rather than the test hanging.
            Assert.Same(export, await Task.WhenAny(export, Task.Delay(10000)));
            // FF D8 is the JPEG start-of-image marker.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(path)[..2]);
        }
    }
}
