/*
 * Tests the generative erase history manager, which records mask and erase steps in a local
 * operation manager. It gets the current processor from the processor creator and asks it to store
 * its mask and state. In the fixture, the mocked history captures every added step in _steps. The
 * first test uses a real LocalOperationManager instead, so undo and redo actually call back into
 * the processor.
 */
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class GenEraseHistoryTests
    {
        private readonly Mock<IGenEraseProcessor> _processor = new Mock<IGenEraseProcessor>();
        private readonly Mock<IGenerativeProcessorCreator> _creator = new Mock<IGenerativeProcessorCreator>();
        private readonly Mock<ILocalOperationManager> _localHistory = new Mock<ILocalOperationManager>();
        /// <summary>
        /// Each entry pairs an added operation with its memento, so a test can check that nothing
        /// was recorded.
        /// </summary>
        private readonly List<(IRevertibleOperation<GenEraseHistoryInfo, IImageComposer> Operation, IMemento State)> _steps = new();
        private readonly List<bool> _maskChanges = new List<bool>();
        private readonly GenEraseHistoryManager _manager;

        public GenEraseHistoryTests()
        {
            _creator.Setup(c => c.CurrentProcessor).Returns(_processor.Object);
            _localHistory.Setup(h => h.AddOperation(It.IsAny<IRevertibleOperation<GenEraseHistoryInfo, IImageComposer>>(), It.IsAny<IMemento>()))
                .Callback<IRevertibleOperation<GenEraseHistoryInfo, IImageComposer>, IMemento>((o, s) => _steps.Add((o, s)));
            _manager = new GenEraseHistoryManager(_creator.Object, _localHistory.Object);
            _manager.MaskChanged += _maskChanges.Add;
        }

        [Fact]
        public void AnEraseStepIsUndoneAndRedoneThroughTheProcessor()
        {
            // StoreMask returns mask1 on the first call and mask2 on the second; the test expects
            // undo to restore mask1 and redo to restore mask2 with state2.
            _processor.SetupSequence(p => p.StoreMask()).Returns("mask1").Returns("mask2");
            _processor.Setup(p => p.StoreState()).Returns("state2");

            var localHistory = new LocalOperationManager();
            var manager = new GenEraseHistoryManager(_creator.Object, localHistory);
            manager.MaskChanged += _maskChanges.Add;
            var undoneAndRedone = 0;
            localHistory.UndoRedoExecuted += () => undoneAndRedone++;

            manager.StartLocalHistory(10);
            manager.AddEraseOperationToUndoRedo();
            // While the manager is busy this undo is ignored, so the processor gets no
            // RestoreMask; the undo repeated after clearing busy is the one that takes effect.
            manager.SetIsBusy(true);
            localHistory.Undo();
            _processor.Verify(p => p.RestoreMask(It.IsAny<string>()), Times.Never);
            manager.SetIsBusy(false);

            // Undo restores only the starting mask and no state, and leaves nothing more to undo,
            // so the starting entry is not itself an undoable step.
            localHistory.Undo();
            _processor.Verify(p => p.RestoreMask("mask1"));
            _processor.Verify(p => p.RestoreState(It.IsAny<string>()), Times.Never);
            Assert.False(localHistory.CanUndo);

            localHistory.Redo();
            _processor.Verify(p => p.RestoreMask("mask2"));
            _processor.Verify(p => p.RestoreState("state2"));
            Assert.Equal(new[] { false, false, true }, _maskChanges);
            // The count is 2, not 3, so the undo ignored while busy did not count as executed.
            Assert.Equal(2, undoneAndRedone);
            Assert.True(localHistory.CanUndo);
        }

        [Fact]
        public void NoStepIsRecordedWithoutAStartingEntryOrWithoutAMask()
        {
            // With no mask at start there is no starting entry, so the mask step after it is not
            // recorded.
            _processor.Setup(p => p.StoreMask()).Returns((string)null);
            _manager.StartLocalHistory();
            _manager.AddMaskOperationToUndoRedo();

            _processor.Setup(p => p.StoreMask()).Returns("mask");
            // StateChanged does not supply the missing starting entry, so this second mask step is
            // dropped as well and nothing reaches the history.
            _manager.StateChanged(string.Empty);
            _manager.AddMaskOperationToUndoRedo();

            Assert.Empty(_steps);
        }
    }
}
