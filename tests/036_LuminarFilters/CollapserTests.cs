/*
 * Checks that the Collapser remembers the last panel passed to CollapseLastExpandedAsync and
 * collapses it only when a different panel arrives. The stub panel counts its CollapseAsync calls.
 */
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces.Instruments;
using Luminar.Filters.Models;
using Xunit;

namespace Tests.LuminarFilters
{
    public class CollapserTests
    {
        private class Panel : ICollapsible
        {
            public int Collapsed;
            public Task CollapseAsync() { Collapsed++; return Task.CompletedTask; }
            public Task ExpandAsync() => Task.CompletedTask;
            public void FastCollapse() { }
        }

        [Fact]
        public async Task CollapseLastExpanded_CollapsesOnlyTheEarlierPanel()
        {
            var collapser = new Collapser();
            Panel first = new Panel(), second = new Panel();

            await collapser.CollapseLastExpandedAsync(first);
            // Passing the same panel again collapses nothing, so a panel is not collapsed in
            // favour of itself.
            await collapser.CollapseLastExpandedAsync(first);
            Assert.Equal(0, first.Collapsed);

            await collapser.CollapseLastExpandedAsync(second);
            Assert.Equal(1, first.Collapsed);
            Assert.Equal(0, second.Collapsed);
        }
    }
}
