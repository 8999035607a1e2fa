/*
 * Exercises ImageOperationManager, which keeps undoable steps as pairs of redo and undo delegates
 * and listens to a Prism event aggregator. A transaction is opened with one pair and takes more
 * through AddActionToTransaction. The next RecordAction or RecordActionWithoutExecute closes it
 * into a single step and raises StepRecorded with that step's data. The aggregator's StepChanging
 * event tells the manager when the document's history moves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.Events.HistoryEvents;
using Common.Core.Models.History;
using Prism.Events;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The edited image's history steps: an edit created within a transaction joins the next step,
    /// a preset's step names the preset, and the document's move to a step is told on.
    /// </summary>
    public class ImageOperationManagerTests
    {
        private readonly EventAggregator _aggregator = new EventAggregator();

        [Fact]
        public void EditCreatedInTransactionJoinsTheNextRecordedStep()
        {
            var manager = new ImageOperationManager(_aggregator);
            var recorded = new List<object>();
            var redone = 0;
            manager.StepRecorded += recorded.Add;

            manager.StartTransaction(() => Task.CompletedTask, () => Task.CompletedTask);
            Assert.False(manager.IsEditCreated);
            manager.AddActionToTransaction(() => Task.CompletedTask, () => Task.CompletedTask);
            Assert.True(manager.IsEditCreated);

            // RecordAction runs its redo delegate once, ends the pending edit, and reports null as
            // the step's data because none is given.
            manager.RecordAction(() => { redone++; return Task.CompletedTask; }, () => Task.CompletedTask);

            Assert.Equal(1, redone);
            Assert.False(manager.IsEditCreated);
            Assert.Equal(new object[] { null }, recorded);
        }

        [Fact]
        public async Task AStepIsUndoneLastActionFirst_RedoneInOrder_AndANewStepDropsTheStepsUndone()
        {
            var manager = new ImageOperationManager(_aggregator);
            var done = new List<string>();
            // Each delegate appends its label, so the list shows the order in which the actions
            // ran.
            Func<Task> Log(string action) => () => { done.Add(action); return Task.CompletedTask; };

            manager.StartTransaction(Log("redo start"), Log("undo start"));
            manager.AddActionToTransaction(Log("redo edit"), Log("undo edit"));
            manager.RecordActionWithoutExecute(Log("redo value"), Log("undo value"));
            // The transaction's three actions form one step: undo runs them from last to first,
            // and redo runs them from first to last.
            await manager.Undo();
            Assert.Equal(new[] { "undo value", "undo edit", "undo start" }, done);
            done.Clear();
            await manager.Redo();
            Assert.Equal(new[] { "redo start", "redo edit", "redo value" }, done);

            // After the step is undone and a new one recorded, the undone step can no longer be
            // redone, and one undo empties the history.
            await manager.Undo();
            manager.RecordActionWithoutExecute(Log("redo other"), Log("undo other"));
            Assert.False(manager.CanRedo());
            await manager.Undo();
            Assert.False(manager.CanUndo());
        }

        [Fact]
        public void PresetStepIsRecordedWithoutRunningAndNamesThePreset()
        {
            var manager = new ImageOperationManager(_aggregator);
            object recorded = null;
            var redone = false;
            manager.StepRecorded += data => recorded = data;

            // The third argument becomes the step's data, and the redo delegate is not run.
            manager.RecordActionWithoutExecute(() => { redone = true; return Task.CompletedTask; }, () => Task.CompletedTask, "preset-guid");

            Assert.False(redone);
            Assert.Equal("preset-guid", recorded);
        }

        [Fact]
        public void DocumentMovedToAnotherStepIsToldOnceItIsThere()
        {
            var manager = new ImageOperationManager(_aggregator);
            var changed = 0;
            manager.ImageHistoryStepChanged += () => changed++;

            // True marks a move that has begun and is not reported. False marks a finished move
            // and raises ImageHistoryStepChanged once.
            _aggregator.GetEvent<StepChanging>().Publish(true);
            Assert.Equal(0, changed);
            _aggregator.GetEvent<StepChanging>().Publish(false);
            Assert.Equal(1, changed);
        }
    }
}
