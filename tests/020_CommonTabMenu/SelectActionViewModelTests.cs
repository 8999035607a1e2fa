/*
 * Checks that each command of the share popup's view model publishes its own event on the shared
 * Prism event aggregator and then the popup-closing event, in that order. The test subscribes one
 * recorder to all five events, runs the four commands one after another, compares the recorded
 * sequence, and then unsubscribes by token so that later tests on the same aggregator find no
 * leftover handlers.
 */
using System.Collections.Generic;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.PopupEvents;
using Common.Infrastructure.Events.ShareEvents;
using Common.Infrastructure.Logics;
using Common.TabMenu.ViewModels;
using Prism.Events;
using Xunit;

namespace Tests.TabMenu
{
    /// <summary>
    /// The share popup's actions, as the program's event aggregator passes them on.
    /// </summary>
    public class SelectActionViewModelTests
    {
        [Fact]
        public void EachAction_PublishesItsOwnEvent_ThenClosesThePopup()
        {
            var aggregator = EventContainer.EventInstance.EventAggregator;
            var published = new List<string>();
            // Passing true keeps each handler strongly referenced, so the lambdas cannot be
            // collected mid-test; each returned token is what the matching Unsubscribe call below
            // needs.
            var tokens = new[]
            {
                aggregator.GetEvent<ShareToFacebook>().Subscribe(isShow => published.Add("facebook " + isShow), true),
                aggregator.GetEvent<ShareToTwitter>().Subscribe(isShow => published.Add("twitter " + isShow), true),
                aggregator.GetEvent<ShareByEmail>().Subscribe(isShow => published.Add("email " + isShow), true),
                aggregator.GetEvent<OpenExportDialog>().Subscribe(() => published.Add("export"), true),
                aggregator.GetEvent<PopupActionSelectedEvent>().Subscribe(_ => published.Add("close"), true),
            };
            var viewModel = new SelectActionViewModel();

            viewModel.ShareFacebookCommand.Execute();
            viewModel.ShareTwitterCommand.Execute();
            viewModel.ShareEmailCommand.Execute();
            viewModel.ExportCommand.Execute();

            // The three share events carry a flag, recorded here as True, and "close" follows each
            // action at once, so the entries must alternate rather than all closes coming last.
            Assert.Equal(new[] { "facebook True", "close", "twitter True", "close", "email True", "close", "export", "close" }, published);
            aggregator.GetEvent<ShareToFacebook>().Unsubscribe(tokens[0]);
            aggregator.GetEvent<ShareToTwitter>().Unsubscribe(tokens[1]);
            aggregator.GetEvent<ShareByEmail>().Unsubscribe(tokens[2]);
            aggregator.GetEvent<OpenExportDialog>().Unsubscribe(tokens[3]);
            aggregator.GetEvent<PopupActionSelectedEvent>().Unsubscribe(tokens[4]);
        }
    }
}
