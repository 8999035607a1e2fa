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

            manager.RecordAction(() => { redone++; return Task.CompletedTask; }, () => Task.CompletedTask);

            Assert.Equal(1, redone);
            Assert.False(manager.IsEditCreated);
            Assert.Equal(new object[] { null }, recorded);
        }

        [Fact]
        public void PresetStepIsRecordedWithoutRunningAndNamesThePreset()
        {
            var manager = new ImageOperationManager(_aggregator);
            object recorded = null;
            var redone = false;
            manager.StepRecorded += data => recorded = data;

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

            _aggregator.GetEvent<StepChanging>().Publish(true);
            Assert.Equal(0, changed);
            _aggregator.GetEvent<StepChanging>().Publish(false);
            Assert.Equal(1, changed);
        }
    }
}
