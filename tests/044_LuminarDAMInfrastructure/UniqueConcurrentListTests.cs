/*
 * Checks UniqueConcurrentList, a capped list that keeps each item once, with the newest at the
 * end.
 */
using Luminar.DAM.Infrastructure.Common;
using Xunit;

namespace Tests.LuminarDAMInfrastructure
{
    public class UniqueConcurrentListTests
    {
        [Fact]
        public void Add_MovesRepeatsToNewestEnd_AndTrimsOldestPastLimit()
        {
            var list = new UniqueConcurrentList<string>(3);

            list.Add("a");
            list.Add("b");
            list.Add("c");
            list.Add("a");
            list.Add("d");

            // Adding "a" again moves it after "c", and adding "d" makes four items against a limit
            // of 3, so the oldest, "b", is dropped.
            Assert.Equal(new[] { "c", "a", "d" }, list.ToList());
        }
    }
}
