/*
 * Drives one Processing queue per test: operations are enqueued, run in order on its worker, and
 * EnqueueOperationAsync hands back a task for the operation's result. A PauseOperation runs a
 * delegate on the queue, either to read processing state in order with the other operations or to
 * hold the worker on a ManualResetEventSlim so later operations pile up behind it. Every await is
 * bounded by Wait, so a stuck queue fails the test instead of hanging it. xUnit builds a fresh
 * instance per test and calls Dispose afterwards, which disposes that test's Processing.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Core.Operations.Layers;
using Common.Core.Processing;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Xunit;

namespace Tests.CommonCore
{
    public class ProcessingTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every wait in this class, both on tasks and on the gates that hold the
        /// worker.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly Processing _processing = new Processing(ProcessingTypeEnum.Main, null);
        private readonly OpreationIdGenerator _ids = new OpreationIdGenerator();

        public void Dispose() => _processing.Dispose();

        /// <summary>
        /// A width x 1 image whose pixel x has blue x.
        /// </summary>
        private static MiplImageData Ramp(int width)
        {
            // Four bytes per pixel, with blue at offset 0 and alpha at offset 3; green and red
            // stay 0. For example, Ramp(16) gives pixel 10 the bytes 10, 0, 0, 255.
            var pixels = new byte[width * 4];
            for (var x = 0; x < width; x++)
            {
                // The cast wraps above 255, so the ramp only holds for widths up to 256.
                pixels[x * 4] = (byte)x;
                pixels[x * 4 + 3] = 255;
            }

            return new MiplImageData(width, 1, pixels);
        }

        /// <summary>
        /// Renders the given region of the composed image, scaled to the given size; an abortable
        /// render can be dropped for a newer one with the same setting, as the second test shows.
        /// </summary>
        private RenderOperation Render(Rectangle region, Size size, bool isAbortable = false) =>
            new RenderOperation(_ids, new RenderSetting(new FlipRotateInfo(), isAbortable)
            {
                ImageProcessorSettings = new ImageProcessorSettingsWrapper { ProcessingROI = region, ProcessingSize = size },
                ProcessingRender = ProcessingRenderEnum.Original
            });

        [Fact]
        public async Task QueuedOperations_RunInOrder_AndARenderGivesTheTopImageLayerCutAndScaled()
        {
            _processing.EnqueueOperation(new SetImageAsOriginalOperation(Ramp(8)));
            _processing.EnqueueOperation(new AddAdjustmentLayerOperation(1, null));
            _processing.EnqueueOperation(new AddImageLayerOperation(new MiplImage(Ramp(16)), 2));
            _processing.EnqueueOperation(new SetLayerOpacityOperation(2, 0.5));

            // The region x 8..15 exists only in the 16-wide top layer, not the 8-wide original,
            // and scaling those 8 pixels to 4 keeps every second one: source pixels 8, 10, 12, 14.
            // The blue bytes therefore read 8, 10, 12, 14, each at the start of a 4-byte pixel.
            var result = await _processing.EnqueueOperationAsync(Render(new Rectangle(8, 0, 8, 1), new Size(4, 1))).WaitAsync(Wait);

            var image = result.ImageCurrent.MiplImage;
            Assert.Equal((4, 1), (image.Width, image.Height));
            Assert.Equal(new byte[] { 8, 10, 12, 14 }, new[] { image.Pixels[0], image.Pixels[4], image.Pixels[8], image.Pixels[12] });
            // The update rectangle is the region just rendered.
            Assert.Equal(new Rectangle(8, 0, 8, 1), _processing.GetUpdateRect());
            // Queued after the render, this pause reads layer state only once every earlier
            // operation has run: the image layer 2 with its opacity needs blending, while the
            // adjustment layer 1 does not.
            Assert.True(await _processing.EnqueueOperationAsync(new PauseOperation<bool>(p => p.IsLayerNeedBlend(2) && !p.IsLayerNeedBlend(1))).WaitAsync(Wait));
        }

        [Fact]
        public async Task AnOlderAbortableRenderOfTheSameSetting_IsDroppedForTheNewerOne()
        {
            _processing.EnqueueOperation(new SetImageAsOriginalOperation(Ramp(4)));
            var gate = new ManualResetEventSlim();
            var paused = new ManualResetEventSlim();
            // Sets paused once it is running, then holds the worker until the gate opens or Wait
            // runs out.
            _processing.EnqueueOperation(new PauseOperation<bool>(_ => { paused.Set(); return gate.Wait(Wait); }));
            // Both renders are queued while the pause runs, so the queue takes them in one batch.
            Assert.True(paused.Wait(Wait));
            var older = _processing.EnqueueOperationAsync(Render(Rectangle.Empty, Size.Empty, isAbortable: true));
            var newer = _processing.EnqueueOperationAsync(Render(Rectangle.Empty, Size.Empty, isAbortable: true));

            gate.Set();

            // The dropped render completes with null instead of failing.
            Assert.Null(await older.WaitAsync(Wait));
            Assert.NotNull(await newer.WaitAsync(Wait));
        }

        [Fact]
        public async Task FailuresAreReported_AndAStoppedProcessingRefusesNewWork()
        {
            var failed = new TaskCompletionSource<Exception>();
            var stopped = new TaskCompletionSource<IProcessing>();
            // TrySetResult keeps a second callback from throwing on an already completed source.
            _processing.OperationFailed = args => failed.TrySetResult(args.Exception);
            _processing.ProcessingStopped = processing => stopped.TrySetResult(processing);

            _processing.EnqueueOperation(new PauseOperationThatThrows());
            // An exception thrown by Execute reaches OperationFailed, and the processing is still
            // running afterwards.
            Assert.IsType<InvalidOperationException>(await failed.Task.WaitAsync(Wait));
            _processing.StopProcessing();
            // Enqueued after StopProcessing, so this task is cancelled and never runs.
            var refused = _processing.EnqueueOperationAsync(new PauseOperation<int>(_ => 1));

            Assert.Same(_processing, await stopped.Task.WaitAsync(Wait));
            Assert.True(_processing.IsProcessingStopped);
            // ThrowsAnyAsync also accepts TaskCanceledException, which derives from
            // OperationCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => refused.WaitAsync(Wait));
        }

        [Fact]
        public async Task ACancelledOperation_LeavesTheRestOfItsBatchToRun()
        {
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            _processing.EnqueueOperation(new PauseOperation<bool>(_ => { started.Set(); return gate.Wait(Wait); }));
            Assert.True(started.Wait(Wait));
            // Queued while the worker is held, so it lands in the same batch as the operation
            // after it; its cancellation must not stop that operation.
            _processing.EnqueueOperation(new CancelledOperation());
            var after = _processing.EnqueueOperationAsync(new PauseOperation<int>(_ => 1));

            gate.Set();

            Assert.Equal(1, await after.WaitAsync(Wait));
        }

        private sealed class CancelledOperation : ProcessingOperation
        {
            public override void Execute(IProcessingExtended processingManager) => throw new OperationCanceledException();
        }

        private sealed class PauseOperationThatThrows : ProcessingOperation
        {
            public override void Execute(IProcessingExtended processingManager) => throw new InvalidOperationException();
        }
    }
}
