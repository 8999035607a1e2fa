// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// What a web gallery album lets its visitors do.
    /// </summary>
    public class PortfolioAlbumSettings
    {
        public bool AllowDownload { get; set; }

        public bool ShowMetadata { get; set; }
    }
}
