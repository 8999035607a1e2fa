/*
 * The marketplace loader keeps the arrivals parsed from its last answer and empties them when an
 * answer cannot be parsed.
 */
using System.Linq;
using Common.Web.ExtensionsShop;
using Xunit;

namespace Tests.CommonWeb
{
    /// <summary>
    /// The marketplace's new arrivals as the templates tab reads them after each answer.
    /// </summary>
    public class MarketplaceLoaderTests
    {
        [Fact]
        public void ArrivalsAreReadFromTheAnswerAndDroppedWhenTheNextCantBeRead()
        {
            var loader = new MarketplaceLoader();

            // One JSON object with all four fields that are read back.
            loader.LoadTemplates("[{\"title\":\"Autumn\",\"author\":\"Ann\",\"link\":\"http://localhost/a\",\"image\":\"a.jpg\"}]");
            var arrival = Assert.Single(loader.MarketplaceArrivals);
            Assert.Equal(("Autumn", "Ann", "http://localhost/a", "a.jpg"), (arrival.Title, arrival.Author, arrival.Link, arrival.Image));

            // HTML is not JSON, so the earlier arrival is dropped and none are kept.
            loader.LoadTemplates("<html>not json</html>");
            Assert.Empty(loader.MarketplaceArrivals);
        }
    }
}
