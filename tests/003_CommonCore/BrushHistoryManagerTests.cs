/*
 * Runs BrushHistoryManager against a mocked composer, layer and local history, and watches which
 * stored edit states are restored. The constructor makes StoreCurrentEdit return state1, state2
 * and so on in call order, and makes RecordRestoreEdit append the id it receives to _restored, so
 * each test reads the undo targets straight from that list. A real EventAggregator carries
 * StepChanging, so tests publish an undo or redo the way the program does. Some tests also build a
 * BaseBrushManager on the same manager to show how beginning a brush affects the next stored
 * state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The mask tools' history steps: each step restores the edit as the step before stored it, a
    /// painting tool's strokes go to the local history, after an undo or redo the next step starts
    /// from the state it reached, and each stroke's undo returns to the edit as that stroke began.
    /// </summary>
    public class BrushHistoryManagerTests
    {
        private readonly EventAggregator _aggregator = new EventAggregator();
        private readonly Mock<IImageComposer> _composer = new Mock<IImageComposer>();
        private readonly Mock<ILocalOperationManager> _localHistory = new Mock<ILocalOperationManager>();
        private readonly Mock<ILayerModel> _layer = new Mock<ILayerModel>();
        /// <summary>
        /// The ids passed to RecordRestoreEdit, in order, which are the undo targets of the
        /// recorded steps.
        /// </summary>
        private readonly List<string> _restored = new List<string>();
        private BrushHistoryManager _manager;

        public BrushHistoryManagerTests()
        {
            var stored = 0;
            // The lambda captures the counter, so each store returns a new id: state1, state2 and
            // so on.
            _layer.Setup(l => l.StoreCurrentEdit()).Returns(() => "state" + ++stored);
            _composer.Setup(c => c.CurrentLayer).Returns(_layer.Object);
            _composer.Setup(c => c.RecordRestoreEdit(It.IsAny<string>(), It.IsAny<System.Action<bool>>())).Callback<string, System.Action<bool>>((id, _) => _restored.Add(id));
            var storage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == _composer.Object);
            _manager = new BrushHistoryManager(storage, _localHistory.Object, _aggregator);
        }

        [Fact]
        public void EachMaskStepRestoresTheEditTheStepBeforeStored()
        {
            _manager.StartLocalHistory();
            _manager.AddOperation(MaskingType.Paint);
            _manager.AddOperation(MaskingType.Luminosity);
            _manager.FinishLocalHistory();

            // Each recorded step restores the id stored just before it, first state1 and then
            // state2. The local history is started once with null and finished once.
            Assert.Equal(new[] { "state1", "state2" }, _restored);
            _localHistory.Verify(h => h.StartLocalHistory(null), Times.Once);
            _localHistory.Verify(h => h.FinishLocalHistory(), Times.Once);
        }

        [Fact]
        public void AnUndoOrRedoIsToldOnAndTheNextStepStartsFromTheStateItReached()
        {
            var changed = 0;
            _manager.ImageHistoryStepChanged += () => changed++;
            _manager.AddOperation(MaskingType.SmartObject);

            // Publishing true changes nothing visible, and publishing false raises
            // ImageHistoryStepChanged once. The first step had nothing stored before it, so it
            // records null. The step after the step change records state2, the state reached by
            // that change, and not state1.
            _aggregator.GetEvent<StepChanging>().Publish(true);
            Assert.Equal(0, changed);
            _aggregator.GetEvent<StepChanging>().Publish(false);
            _manager.AddOperation(MaskingType.SmartObject);

            Assert.Equal(1, changed);
            Assert.Equal(new string[] { null, "state2" }, _restored);
        }

        [Fact]
        public void AFirstStrokeInAnEditIsUndoneToThatEditAsItWas_NotToAnotherEditsState()
        {
            _layer.Setup(l => l.Id).Returns("layer");
            _layer.Setup(l => l.GetCurrentEdit()).Returns(Mock.Of<IEditModel>(e => e.Id == "develop"));
            // The current edit is develop when local history starts and edit once the brush
            // begins. BeginBrush begins drawing for edit on layer, and the stroke records state2,
            // the state stored at that point.
            _manager.StartLocalHistory();
            _layer.Setup(l => l.GetCurrentEdit()).Returns(Mock.Of<IEditModel>(e => e.Id == "edit"));
            var brush = new BaseBrushManager(Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == _composer.Object), null, _manager);

            brush.BeginBrush();
            _manager.AddOperation(MaskingType.Paint);

            // state1 is the other edit's; the stroke's undo restores the edit as drawing began.
            _composer.Verify(c => c.BeginDrawingForEdit("edit", "layer"), Times.Once);
            Assert.Equal(new[] { "state2" }, _restored);
        }

        [Fact]
        public void AChangeToTheEditBetweenTwoStrokesStaysAfterTheSecondStrokesUndo()
        {
            var edit = "unpainted";
            var drawing = false;
            _layer.Setup(l => l.Id).Returns("layer");
            _layer.Setup(l => l.GetCurrentEdit()).Returns(Mock.Of<IEditModel>(e => e.Id == "edit"));
            _layer.Setup(l => l.StoreCurrentEdit()).Returns(() => edit);
            _composer.Setup(c => c.IsDrawingActive).Returns(() => drawing);
            _composer.Setup(c => c.BeginDrawingForEdit("edit", "layer")).Callback(() => drawing = true);
            var brush = new BaseBrushManager(Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == _composer.Object), null, _manager);

            brush.BeginBrush();
            edit = "first stroke";
            _manager.AddOperation(MaskingType.Paint);
            edit = "first stroke, exposure raised";
            brush.BeginBrush();
            edit = "second stroke";
            _manager.AddOperation(MaskingType.Paint);

            // StoreCurrentEdit returns whatever the edit variable holds, so the list shows
            // snapshots. The first stroke undoes to unpainted, and the second undoes to the state
            // after the exposure change made between the strokes.
            Assert.Equal(new[] { "unpainted", "first stroke, exposure raised" }, _restored);
        }

        [Fact]
        public void ALuminosityVisitLeftAsTheLayersToolCloses_IsUndoneOnTheLayersMask()
        {
            var instruments = new Mock<ICurrentInstrumentStorage>();
            instruments.Setup(s => s.CurrentInstrument).Returns(Mock.Of<IInstrumentModel>(t => t.FilterType == FilterType.Layers));
            var operations = new Mock<IImageOperationManager>();
            Func<Task> undo = null;
            // Captures the undo delegate handed to RecordActionWithoutExecute so the test can run
            // it afterwards.
            operations.Setup(o => o.RecordActionWithoutExecute(It.IsAny<Func<Task>>(), It.IsAny<Func<Task>>(), null))
                .Callback<Func<Task>, Func<Task>, string>((_, u, _) => undo = u);
            _layer.Setup(l => l.Id).Returns("layer");
            _composer.SetupSequence(c => c.StoreMask()).Returns("unmasked").Returns("luminosity");
            var manager = new BrushHistoryManager(Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == _composer.Object),
                _localHistory.Object, _aggregator, instruments.Object, operations.Object);

            // While the Layers tool is current, KeepCurrentMask takes the first StoreMask result,
            // unmasked. The tool is then cleared before the Luminosity step is recorded through
            // the operation manager.
            manager.KeepCurrentMask();
            // The tool is let go as it closes, before its luminosity view is left.
            instruments.Setup(s => s.CurrentInstrument).Returns((IInstrumentModel)null);
            manager.AddOperation(MaskingType.Luminosity);
            undo();

            // The undo restores the mask stored before the luminosity visit, and no edit state is
            // restored.
            _composer.Verify(c => c.RestoreMask("unmasked"));
            Assert.Empty(_restored);
        }

        [Fact]
        public void NothingIsRecordedWithoutAnOpenImage()
        {
            // A storage with no composer set up, so no restore reaches the shared composer mock.
            var manager = new BrushHistoryManager(Mock.Of<IImageComposerStorage>(), _localHistory.Object, _aggregator);

            manager.AddOperation(MaskingType.ColorSelection);

            Assert.Empty(_restored);
        }
    }
}
