/*
 * Runs EraseHistoryManager over a real engine composer opened on an 8 by 6 PNG, with a mocked
 * IImageComposer forwarding stroke, mask and erase calls to it. The test follows a fixed order. It
 * begins erase mode, starts local history, paints and records a stroke, then undoes and redoes it.
 * It then stores the erase state, runs EraseMasked, waits for the event, records the erase and
 * undoes it. Assertions read the engine layer's EraseMask and Erased lists directly, so each step
 * is checked against engine state rather than against mock calls.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Managers;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Extensions;
using Luminar5.Core.Layers;
using MiplWrapper;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The erase tool's history over an image the start's container opens (the engine stand-in),
    /// with the calls the erase tool makes on the image composer (which subscribes to WPF events when
    /// it is made, so it is given as it passes them on): a stroke of its mask is undone and redone, and
    /// an erase answers once the call has returned, to the handler added after it, and is undone.
    /// </summary>
    public class EraseHistoryManagerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a new temp folder, which Dispose removes with the image and any
        /// engine state written to it.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("erase-history").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task AStrokeIsUndoneAndRedone_AndAnEraseCompletesAfterItsCallAndIsUndone()
        {
            var image = Path.Combine(_root, "photo.png");
            CatalogueFixture.WritePng(image, 8, 6);
            var engine = (MiplComposer)new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            var layer = new LayerModel(Assert.Single(engine.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>());
            var engineLayer = Assert.IsType<MiplLayer>(Assert.Single(engine.Layers));
            var composer = new Mock<IImageComposer>();
            composer.SetupGet(c => c.CurrentLayer).Returns(layer);
            composer.Setup(c => c.StartStroke()).Callback(engine.StartStroke);
            composer.Setup(c => c.Stroke(It.IsAny<Offset>(), It.IsAny<RoundBrushSettings>())).Callback<Offset, RoundBrushSettings>(engine.Stroke);
            composer.Setup(c => c.FinishStroke()).Callback(() => engine.FinishStroke());
            composer.Setup(c => c.StoreMask()).Returns(engine.StoreMask);
            composer.Setup(c => c.RestoreMask(It.IsAny<string>())).Callback<string>(engine.RestoreMask);
            composer.Setup(c => c.StoreErase()).Returns(engine.StoreErase);
            composer.Setup(c => c.RestoreErase(It.IsAny<string>())).Callback<string>(engine.RestoreErase);
            var history = new EraseHistoryManager(Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object), new EventAggregator());

            layer.BeginEraseModeOnLayer();
            history.StartLocalHistory();
            composer.Object.StartStroke();
            composer.Object.Stroke(new Offset(2, 3), new RoundBrushSettings(0.1, 1, 0));
            composer.Object.FinishStroke();
            // The recording follows FinishStroke, so it captures a mask holding one stroke with
            // one point at offset (2, 3).
            history.AddMaskOperationToUndoRedo();
            var stroke = Assert.IsType<MiplStroke>(Assert.Single(engineLayer.EraseMask.Operations));
            Assert.Equal(new Offset(2, 3), Assert.Single(stroke.Points).Point);

            // Undo empties the erase mask, and redo brings back an equal stroke as its only
            // operation.
            history.Undo();
            Assert.True(engineLayer.EraseMask.IsEmpty);
            history.Redo();
            Assert.Equal(stroke, Assert.Single(engineLayer.EraseMask.Operations));

            history.StoreEraseCurrentState();
            var erased = new TaskCompletionSource<ImageInpaintStatuses>();
            // The handler is attached after EraseMasked returns and still receives the status, so
            // completion is raised later, and IsErasing stays true until then. The wait is limited
            // to five seconds, so a missing event fails the test instead of hanging it.
            layer.EraseMasked();
            layer.EraseMaskedRequested += (status, layerId) => erased.TrySetResult(status);
            Assert.True(layer.IsErasing);
            Assert.Equal(ImageInpaintStatuses.Ok, await erased.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(layer.IsErasing);
            history.AddEraseOperationToUndoRedo();
            // The erase moves the stroke into the area of a single Erased entry and clears the
            // mask. Undoing it removes that entry.
            Assert.Equal(stroke, Assert.Single(Assert.Single(engineLayer.Erased).Area.Operations));
            Assert.True(engineLayer.EraseMask.IsEmpty);

            history.Undo();
            Assert.Empty(engineLayer.Erased);
        }
    }
}
