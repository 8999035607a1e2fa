/*
 * A stroke's calls are checked in order with strict mocks in one MockSequence. The tool readies
 * its mask, the composer starts and then finishes the stroke, and the history records one Paint
 * step. Any call that has not been set up, or a call out of order, throws. Constructor arguments
 * the stroke does not use are passed as null.
 */
using Common.Brush.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Moq;
using Xunit;

namespace Tests.CommonBrush
{
    /// <summary>
    /// The mask brush's stroke, as the brush mode's view hands it on.
    /// </summary>
    public class BrushModelTests
    {
        [Fact]
        public void AStroke_ReadiesTheToolsMask_DrawsInTheComposer_AndMakesOneHistoryStep()
        {
            // The sequence makes the mocks fail if the four calls come in any other order.
            var calls = new MockSequence();
            var tool = new Mock<IInstrumentModel>(MockBehavior.Strict);
            var composer = new Mock<IImageComposer>(MockBehavior.Strict);
            var history = new Mock<IBrushHistoryManager>(MockBehavior.Strict);
            tool.InSequence(calls).Setup(t => t.PrepareModelForEditMask());
            composer.InSequence(calls).Setup(c => c.StartStroke());
            composer.InSequence(calls).Setup(c => c.FinishStroke());
            history.InSequence(calls).Setup(h => h.AddOperation(MaskingType.Paint));
            // The current instrument and the current composer are served through the storages, so
            // the model reaches them only when a stroke is made.
            var model = new BrushModel(null, null, null, Mock.Of<ICurrentInstrumentStorage>(s => s.CurrentInstrument == tool.Object),
                Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object), null, null, history.Object);

            model.StartStroke();
            model.FinishStroke();

            tool.Verify(t => t.PrepareModelForEditMask(), Times.Once);
            composer.Verify(c => c.StartStroke(), Times.Once);
            composer.Verify(c => c.FinishStroke(), Times.Once);
            history.Verify(h => h.AddOperation(MaskingType.Paint), Times.Once);
        }
    }
}
