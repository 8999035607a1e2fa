/*
 * Runs a two-image batch through ProcessingViewModel with the engine replaced by Moq mocks and
 * checks the whole path. The factory opens one composer per file, and each composer gets the
 * preset at its amount along with the locked tools. It then renders at the resized size with the
 * chosen sharpening, and the result is written as a PNG with the suffix in the output folder. The
 * static IOContainer.Instance is set only while the view model is built, and the IOContainer
 * collection keeps tests that set it from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels;
using Common.Core.Interfaces.Filters;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Interfaces;
using MiplWrapper;
using Moq;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.CommonBatchProcessing
{
    /// <summary>
    /// The batch's processing page: each image through the engine's composer, then written.
    /// </summary>
    [Collection("IOContainer")]
    public class ProcessingTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temporary folder, and Dispose deletes it recursively
        /// along with the out folder the batch writes.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("batch-tests").FullName;
        /// <summary>
        /// The pixel buffers stay pinned because the export reads them through a raw pointer. They
        /// are freed only in Dispose, after the batch has finished, so that pointer never dangles
        /// mid-test.
        /// </summary>
        private readonly List<GCHandle> _pixels = new List<GCHandle>();

        public void Dispose()
        {
            _pixels.ForEach(x => x.Free());
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A composer that renders an image of the asked size (BGRA rows), as the engine hands it to the export.
        /// </summary>
        private Mock<IComposer> Composer()
        {
            var composer = new Mock<IComposer>();
            // Only calls with both flags false and a null cancellation source match this setup.
            // Any other call does nothing on this loose mock, so no image would reach the export
            // and the test would time out.
            composer.Setup(x => x.GenerateDataForExport(It.IsAny<IntSize>(), false, false, null, It.IsAny<SharpenTypes>()))
                .Callback<IntSize, bool, bool, CancellationTokenSource, SharpenTypes>((size, _, _, _, _) =>
                {
                    // Each buffer is width × height × 4 bytes, all 255 (opaque white BGRA); a 20 ×
                    // 15 render gives 1200 bytes, with a stride of 80 and no row padding.
                    var handle = GCHandle.Alloc(Enumerable.Repeat((byte)255, size.Width * size.Height * 4).ToArray(), GCHandleType.Pinned);
                    _pixels.Add(handle);
                    var image = Mock.Of<ICommonImageInfo>(x => x.GetImageData() == handle.AddrOfPinnedObject() && x.Size == size && x.RawStride == size.Width * 4);
                    // The image is handed back by raising ExportRequested synchronously from
                    // inside GenerateDataForExport, with an OK render status.
                    composer.Raise(x => x.ExportRequested += null, Mock.Of<IExportImageInfo>(x =>
                        x.GetRenderResultStatus() == WrapRenderResultStatusEnum.OK && x.GetExportedImage() == image));
                });
            return composer;
        }

        [Fact]
        public async Task Batch_RendersEachImage_WithThePresetAtItsAmount_AtItsSize_AndWritesIt()
        {
            // One image is landscape and one portrait, so the long edge falls on a different axis
            // for each.
            var files = new[] { Path.Combine(_folder, "a.png"), Path.Combine(_folder, "b.png") };
            CatalogueFixture.WritePng(files[0], 80, 60);
            CatalogueFixture.WritePng(files[1], 30, 40);
            var composers = files.ToDictionary(file => file, _ => Composer());
            var factory = new Mock<IComposerFactory>();
            // The paid tools this licence does not unlock stay locked in the composer and the preset.
            IReadOnlyList<string> locked = new[] { "DenoiseAI" };
            // Each file maps to its own composer, so the checks below see only that file's calls;
            // the call must pass true for the sixth argument.
            factory.Setup(x => x.CreateComposerOnlyForExport(It.IsAny<string>(), null, It.IsAny<StateSettings>(), null,
                    locked, true, It.IsAny<string>()))
                .Returns<string, string, StateSettings, string, IEnumerable<string>, bool, string>((file, _, _, _, _, _, _) => composers[file].Object);
            IOContainer.Instance = new UnityContainer().RegisterInstance(factory.Object)
                .RegisterInstance(Mock.Of<ILockedToolsHelper>(x => x.GetNotSupportedTools() == locked));
            // The preset file is never created; only its path and folder travel through to the
            // composer.
            string preset = Path.Combine(_folder, "Presets", "warm.lmp");
            var data = new BatchData
            {
                Files = files.ToList(),
                Preset = Mock.Of<IFiltersGroupDTO>(x => x.PresetFilePath == preset && x.Amount == 0.5),
                Settings = new BatchSettings
                {
                    ResizeSettings = new ResizeSettings { ResizeType = ResizeTypes.LongEdge, Width = 20 },
                    SharpenSettings = new SharpenSettings { SharpenType = SharpenTypes.Medium },
                    ExportSettings = new ExportSettings { FileFormat = FileFormats.PNG },
                    NamingSettings = new NamingSettings { ExportDirectory = Path.Combine(_folder, "out"), Suffix = "_web" }
                }
            };
            var processing = new ProcessingViewModel(data, null);
            // The container is cleared right after construction, so later tests in the collection
            // do not inherit these registrations.
            IOContainer.Instance = null;
            var next = new TaskCompletionSource<BatchNavigationEnum>();
            // TrySetResult completes the task on the first navigation and quietly ignores any
            // later ones.
            processing.NavgateTo = (page, _) => next.TrySetResult(page);

            processing.StartProcessing();

            // WaitAsync throws TimeoutException after 20 seconds, so a stalled batch fails the
            // test rather than hanging it.
            Assert.Equal(BatchNavigationEnum.Finish, await next.Task.WaitAsync(TimeSpan.FromSeconds(20)));
            Assert.Equal(2, data.ProcessedCount);
            foreach (var composer in composers.Values)
            {
                // The amount 0.5 is exactly representable as a float, so this exact comparison
                // holds.
                composer.Verify(x => x.ApplyWhitePreset(It.Is<PresetSettings>(p => p.Path == preset && p.DirectoryName == Path.GetDirectoryName(preset) && p.Amount == 0.5f),
                    locked), Times.Once);
                composer.Verify(x => x.Dispose(), Times.Once);
            }
            // The long edge is scaled to 20: a 80 × 60 image scales by 0.25 to 20 × 15, and a 30 ×
            // 40 image scales by 0.5 to 15 × 20.
            composers[files[0]].Verify(x => x.GenerateDataForExport(new IntSize(20, 15), false, false, null, SharpenTypes.Medium));
            composers[files[1]].Verify(x => x.GenerateDataForExport(new IntSize(15, 20), false, false, null, SharpenTypes.Medium));
            // Output names are the source base name plus the "_web" suffix; each file's header is
            // read back to confirm the size that was written.
            Assert.Equal(new System.Drawing.Size(20, 15), MiplImageReader.GetImageSize(Path.Combine(_folder, "out", "a_web.png")));
            Assert.Equal(new System.Drawing.Size(15, 20), MiplImageReader.GetImageSize(Path.Combine(_folder, "out", "b_web.png")));
        }
    }
}
