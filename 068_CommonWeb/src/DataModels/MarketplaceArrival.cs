using Newtonsoft.Json;

namespace Common.Web.DataModels
{
    /// <summary>
    /// A new arrival of the marketplace: its title, author, page and picture.
    /// </summary>
    public class MarketplaceArrival
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
    }
}
