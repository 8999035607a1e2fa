// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// A web gallery album to create.
    /// </summary>
    public class PortfolioAlbumRequestWrapper
    {
        public string Name { get; set; }

        public string AuthorName { get; set; }

        public string Description { get; set; }

        public PortfolioAlbumSettings Settings { get; set; }

        public string Visibility { get; set; }
    }
}
