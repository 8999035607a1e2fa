/*
 * Tests ProcessingManager's queues and the ExportManager built on it. Each queue runs its
 * operations on its own processing (main, fit to screen, low, zoom, and clone and stamp). The
 * tests read a processing's state with PauseOperation, whose function result comes back from the
 * async enqueue. Every await has a ten-second limit, so a stuck queue fails the test instead of
 * hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.Image;
using Common.Core.Operations;
using Common.Core.Operations.Layers;
using Common.Core.Processing;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// A document's processing manager, as the editor's container creates it, and its export
    /// manager, over the engine stand-in.
    /// </summary>
    public class ProcessingManagerTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly ProcessingManager _manager = new ProcessingManager(null);

        /// <summary>
        /// Runs after each test. One test disposes early, so a second Dispose must not throw.
        /// </summary>
        public void Dispose() => _manager.Dispose();

        private static PauseOperation<T> Read<T>(Func<IProcessingExtended, T> read) => new PauseOperation<T>(read);

        private void LoadImage(int width, int height)
        {
            // Sets a blank image as the original. At four bytes per pixel, a 4 by 2 image needs 32
            // bytes.
            _manager.EnqueueOperationAllMain(new SetImageAsOriginalOperation(new MiplImageData(width, height, new byte[width * height * 4])));
        }

        private static RenderSetting Setting(Size size) => new RenderSetting(new FlipRotateInfo(), false)
        {
            ImageProcessorSettings = new ImageProcessorSettingsWrapper(),
            ImageResultSize = size,
            ProcessingRender = ProcessingRenderEnum.Original
        };

        [Fact]
        public async Task Operations_ReachTheirProcessing_AndCloneAndStampWorksOnACopyOfTheMainOne()
        {
            // The zoom processing finds the layer with id 7 at position 0, so an operation sent
            // through EnqueueOperationAllMain reaches more than the main processing.
            _manager.EnqueueOperationAllMain(new AddAdjustmentLayerOperation(7, null));

            Assert.Equal(ProcessingTypeEnum.Main, await _manager.EnqueueOperationMainAsync(Read(p => p.ProcessingType)).WaitAsync(Wait));
            Assert.Equal(ProcessingTypeEnum.FitToScreen, await _manager.EnqueueOperationFitToScreenAsync(Read(p => p.ProcessingType)).WaitAsync(Wait));
            Assert.Equal(ProcessingTypeEnum.Low, await _manager.EnqueueOperationLowAsync(Read(p => p.ProcessingType)).WaitAsync(Wait));
            Assert.Equal((ProcessingTypeEnum.Zoom, 0), await _manager.EnqueueOperationZoomAsync(Read(p => (p.ProcessingType, p.GetLayerPosition(7)))).WaitAsync(Wait));

            // Layer 8 is added only to clone and stamp, which sees 7 at position 0 and 8 at
            // position 1. Main never gets 8 and reports -1. After ExitCloneAndStampMode, the next
            // clone-and-stamp read has no layer 8 either, since it works on a new copy of main.
            _manager.EnqueueOperationCloneAndStamp(new AddAdjustmentLayerOperation(8, null));
            var stamp = await _manager.EnqueueOperationCloneAndStampAsync(Read(p => (p.ProcessingType, p.GetLayerPosition(7), p.GetLayerPosition(8)))).WaitAsync(Wait);
            _manager.ExitCloneAndStampMode();
            var nextStamp = await _manager.EnqueueOperationCloneAndStampAsync(Read(p => p.GetLayerPosition(8))).WaitAsync(Wait);

            Assert.Equal((ProcessingTypeEnum.CloneAndStamp, 0, 1), stamp);
            Assert.Equal(-1, await _manager.EnqueueOperationMainAsync(Read(p => p.GetLayerPosition(8))).WaitAsync(Wait));
            Assert.Equal(-1, nextStamp);
        }

        [Fact]
        public async Task ARender_ReturnsItsResult_AndRaisesRenderFinished_ButZoomRendersWaitWhileTheImageMoves()
        {
            LoadImage(4, 2);
            var finished = new ConcurrentQueue<IRenderResult>();
            var zoomFinished = new ConcurrentQueue<IRenderResult>();
            _manager.RenderFinished += finished.Enqueue;
            // SubscribeOnRenderFinished hears only zoom renders, while RenderFinished gets every
            // render that returns a result.
            _manager.SubscribeOnRenderFinished(zoomFinished.Enqueue, ProcessingTypeEnum.Zoom);

            var result = await _manager.AddRenderOperationFitToScreenAsync(Setting(new Size(2, 1))).WaitAsync(Wait);
            // With zoom rendering off, a zoom render returns null and raises nothing. Passing true
            // forces it through.
            _manager.IsRenderZoom(false);
            var skipped = await _manager.AddRenderOperationZoomAsync(Setting(Size.Empty)).WaitAsync(Wait);
            var forced = await _manager.AddRenderOperationZoomAsync(Setting(Size.Empty), true).WaitAsync(Wait);

            Assert.Equal(ProcessingTypeEnum.FitToScreen, result.ProcessingType);
            // The fit-to-screen render scales the 4 by 2 image to the 2 by 1 size asked for.
            Assert.Equal(new Size(2, 1), result.ImageCurrent.MiplImage.GetSize());
            Assert.Null(skipped);
            Assert.Equal(ProcessingTypeEnum.Zoom, forced.ProcessingType);
            Assert.Equal(new[] { result, forced }, finished);
            Assert.Same(forced, Assert.Single(zoomFinished));
        }

        [Fact]
        public async Task StopProcessings_RaisesAllProcessingsStoppedOnce_WhenTheLastHasRunWhatItHeld()
        {
            var raised = 0;
            var allStopped = new TaskCompletionSource<bool>();
            _manager.AllProcessingsStopped += () =>
            {
                Interlocked.Increment(ref raised);
                allStopped.TrySetResult(true);
            };
            var gate = new ManualResetEventSlim();
            // The low queue's operation blocks on the gate, so the stop cannot finish until the
            // gate opens.
            var held = _manager.EnqueueOperationLowAsync(Read(_ => gate.Wait(Wait)));

            _manager.StopProcessings();
            await Task.Delay(100);
            // After a short wait the event must still be pending. Once the gate opens, the held
            // read returns true and the event is raised exactly once.
            var raisedBeforeTheLowQueueRan = allStopped.Task.IsCompleted;
            gate.Set();
            await allStopped.Task.WaitAsync(Wait);
            _manager.Dispose();

            Assert.False(raisedBeforeTheLowQueueRan);
            Assert.True(await held.WaitAsync(Wait));
            Assert.Equal(1, raised);
        }

        [Fact]
        public async Task ExportImage_WritesTheDocumentAtTheExportSize_InTheFormatAsked()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            LoadImage(4, 2);
            var storage = new ImageStorage { ImageInfo = new ImageInfo { CurrentImageSize = new Size(4, 2) } };
            // Only the processing manager and the image storage are given. The export should write
            // a.png into the folder, fill ExportFilePath, and scale the 4 by 2 image to the 2 by 1
            // size asked for.
            var exportManager = new ExportManager(_manager, storage, null, null, null, null);
            var parameters = new ExportParameters { ExportFileDirectoryPath = folder, ExportFileName = "a", FileFormat = FileFormats.PNG, Width = 2, Height = 1 };
            var exported = new TaskCompletionSource<bool>();

            // The callback marks the end of the export, so the test waits on it before it checks
            // the file.
            exportManager.ExportImage(parameters, () => exported.TrySetResult(true));
            await exported.Task.WaitAsync(Wait);

            Assert.Equal(Path.Combine(folder, "a.png"), parameters.ExportFilePath);
            Assert.Equal(new Size(2, 1), MiplImageReader.GetImageSize(parameters.ExportFilePath));
            Directory.Delete(folder, true);
        }
    }
}
