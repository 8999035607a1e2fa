/*
 * Checks that HandModel.NavigateTo publishes, on the shared static event aggregator, the events
 * that enable zoom, compare and quick compare, in that order and each with true. The handlers only
 * append to a local list, so the order of publishing is what the final assertion compares.
 */
using System.Collections.Generic;
using Common.Core.Managers.Layers;
using Common.Hand.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Logics;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.CommonHand
{
    public class HandModelTests
    {
        [Fact]
        public void NavigateTo_EnablesZoomCompareAndQuickCompare_OnTheSharedAggregator()
        {
            var enabled = new List<string>();
            var events = EventInstance.EventAggregator;
            var zoom = events.GetEvent<ZoomEnabled>().Subscribe(on => enabled.Add("zoom:" + on), true);
            var compare = events.GetEvent<CompareEnabled>().Subscribe(on => enabled.Add("compare:" + on), true);
            var quick = events.GetEvent<QuickCompareEnabled>().Subscribe(on => enabled.Add("quick:" + on), true);

            // The editor module keeps its layout, so the document is not read.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.ImageEditor);
            new HandModel(new LayersManager(null, null, null, null)).NavigateTo(null);

            // Unsubscribing before asserting keeps these handlers off the static aggregator, so
            // later tests that publish the same events don't write into this list.
            events.GetEvent<ZoomEnabled>().Unsubscribe(zoom);
            events.GetEvent<CompareEnabled>().Unsubscribe(compare);
            events.GetEvent<QuickCompareEnabled>().Unsubscribe(quick);
            Assert.Equal(new[] { "zoom:True", "compare:True", "quick:True" }, enabled);
        }
    }
}
