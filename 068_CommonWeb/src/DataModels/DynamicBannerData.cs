using System.Net;
using Common.Web.Enums;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The banner the marketing server offers for this launch: its texts, image and link, and the
    /// campaign it belongs to.
    /// </summary>
    public class DynamicBannerData
    {
        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string Cta { get; set; }

        public string ImageUrl { get; set; }

        public string Link { get; set; }

        public LinkType? LinkType { get; set; }

        public string CampaignId { get; set; }

        public string BannerName { get; set; }

        public string SegmentName { get; set; }
    }

    /// <summary>
    /// The server's answer: its status, and the banner when there is one.
    /// </summary>
    public class DynamicBannerResponse
    {
        public HttpStatusCode Status { get; set; }

        public DynamicBannerData Result { get; set; }
    }
}
