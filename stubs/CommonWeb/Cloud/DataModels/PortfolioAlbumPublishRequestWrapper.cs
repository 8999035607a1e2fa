// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// Who may see a published web gallery album.
    /// </summary>
    public class PortfolioAlbumPublishRequestWrapper
    {
        public string Visibility { get; set; }
    }
}
