/*
 * Checks the expandable filter group built with one separator child, an analytics sender and two
 * strings. An expand is reported with both strings as data, in reverse of constructor order, and a
 * collapse follows.
 */
using System.Collections.Generic;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Xunit;

namespace Tests.LuminarFilters
{
    public class ExpandableFilterItemViewModelTests
    {
        private class Sender : IAnalyticsSender
        {
            /// <summary>
            /// Records each event with its data in send order, so the assertions can index them.
            /// </summary>
            public readonly List<(AnalyticsEventsEnum, object)> Sent = new();
            public void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null) => Sent.Add((analyticsEvent, additionalData));
        }

        [Fact]
        public void ChangeViewState_ReportsExpandOrCollapse_WithParentAndTitle()
        {
            var sender = new Sender();
            var group = new ExpandableFilterItemViewModel(new List<IFilterItem> { new FilterSeparatorViewModel() }, sender, "Details", "Structure");

            group.ChangeViewStateCommand.Execute(true);
            // A null argument is reported as a collapse.
            group.ChangeViewStateCommand.Execute(null);

            Assert.Single(group.GetSubItems());
            Assert.Equal((AnalyticsEventsEnum.FilterSubParameter_Expand, (object)("Structure", "Details")), sender.Sent[0]);
            Assert.Equal(AnalyticsEventsEnum.FilterSubParameter_Collapse, sender.Sent[1].Item1);
        }
    }
}
