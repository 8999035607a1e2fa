// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// A web gallery album the portfolio service has just made.
    /// </summary>
    public class PortfolioNewAlbum
    {
        public string AlbumId { get; set; }
    }
}
