/*
 * Drives the progress indicator view model and the UI blocker model only by publishing
 * ShowProgress, HideProgress and the blocking events on the shared aggregator, then reading their
 * state. The view model is expected to follow the ProgressInfo it was last shown, formatting
 * Progress as a whole percent capped at 100, and to stop following an info once another is shown.
 * Cancelling marks the shown info as canceled by the user and switches the view to an
 * indeterminate Canceling state. Every test hides its progress at the end because the aggregator
 * and its subscribers outlive the test.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.UIEvents;
using static Common.Infrastructure.Logics.EventContainer;
using Common.ProgressIndicator.Models;
using Common.ProgressIndicator.ViewModels;
using Prism.Events;
using Xunit;

namespace Tests.CommonProgressIndicator
{
    public class ProgressIndicatorTests
    {
        private static readonly IEventAggregator Events = EventInstance.EventAggregator;

        public ProgressIndicatorTests()
        {
            // No UI thread here: the indicator takes these events on the publisher's thread.
            Events.GetEvent<ShowProgress>().SynchronizationContext = null;
            Events.GetEvent<HideProgress>().SynchronizationContext = null;
            Events.GetEvent<BlockUI>().SynchronizationContext = null;
            Events.GetEvent<UnblockUI>().SynchronizationContext = null;
        }

        [Fact]
        public void ShowProgress_ShowsThePercentAndFollowsIt_HideProgressHidesIt()
        {
            var viewModel = new ProgressIndicatorViewModel();
            var info = new ProgressInfo("Exporting") { IsProgressPercent = true, IsCancelPossible = true, ProgressPercent = 42.4 };

            Events.GetEvent<ShowProgress>().Publish(info);
            Assert.True(viewModel.IsVisible);
            Assert.True(viewModel.IsCancelPossible);
            Assert.Equal("Exporting", viewModel.Message);
            // 42.4 shows as 42%, a whole number with no decimals.
            Assert.Equal("42%", viewModel.Progress);

            info.ProgressPercent = 130;
            // Progress follows the live info: setting 130 on it changes the text without a new
            // publish, capped at 100%.
            Assert.Equal("100%", viewModel.Progress);

            Events.GetEvent<HideProgress>().Publish();
            Assert.False(viewModel.IsVisible);
        }

        [Fact]
        public void ShowingAnotherProgress_StopsFollowingTheFormerOne()
        {
            var viewModel = new ProgressIndicatorViewModel();
            var first = new ProgressInfo("First") { IsProgressPercent = true };
            var second = new ProgressInfo("Second") { IsProgressPercent = true, ProgressPercent = 10 };

            Events.GetEvent<ShowProgress>().Publish(first);
            Events.GetEvent<ShowProgress>().Publish(second);
            // Changing the first info after the second was shown must not reach the view model,
            // which keeps Second and 10%.
            first.ProgressPercent = 80;

            Assert.Equal("Second", viewModel.Message);
            Assert.Equal("10%", viewModel.Progress);
            Events.GetEvent<HideProgress>().Publish();
        }

        [Fact]
        public void CancelOperationCommand_ShowsCancelingAndCancelsTheShownProgress()
        {
            var viewModel = new ProgressIndicatorViewModel();
            var info = new ProgressInfo("Exporting") { IsCancelPossible = true };
            Events.GetEvent<ShowProgress>().Publish(info);

            viewModel.CancelOperationCommand.Execute();

            Assert.True(info.GetIsCanceledByUser());
            Assert.False(viewModel.IsCancelPossible);
            Assert.True(viewModel.IsIndeterminate);
            Assert.Equal("Canceling", viewModel.Message);

            // The canceled progress shown again keeps the canceling state.
            var again = new ProgressInfo("Exporting") { IsCancelPossible = true };
            // Canceled before it is published, so showing it is expected to bring back the
            // canceling view instead of the info's own cancel button.
            again.Cancel();
            Events.GetEvent<ShowProgress>().Publish(again);
            Assert.False(viewModel.IsCancelPossible);
            Assert.Equal("Canceling", viewModel.Message);
            Events.GetEvent<HideProgress>().Publish();
        }

        [Fact]
        public void OnlyABlockingFirstShow_BlocksTheInterface_UntilTheProgressIsHidden()
        {
            var blocker = new UIBlockerModel();
            var states = new List<bool>();
            blocker.UIEnabledChanged += states.Add;

            // Other indicators of the program may be listening too: each hide unblocks again.
            Events.GetEvent<ShowProgress>().Publish(new ProgressInfo("Loading"));
            Events.GetEvent<ShowProgress>().Publish(new ProgressInfo("Loading") { BlockUI = true });
            Events.GetEvent<HideProgress>().Publish();
            // A non-blocking first show blocks nothing, and the blocking show that follows in the
            // same run is not expected to block either.
            Assert.DoesNotContain(false, states);

            states.Clear();
            Events.GetEvent<ShowProgress>().Publish(new ProgressInfo("Merging") { BlockUI = true });
            // Distinct collapses repeated false notifications, so any number of blocks is accepted
            // as long as all are false; the hide must then end with true.
            Assert.Equal(new[] { false }, states.Distinct());
            Events.GetEvent<HideProgress>().Publish();
            Assert.True(states.Last());
        }
    }
}
