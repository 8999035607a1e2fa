// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// One image to upload to a web gallery album.
    /// </summary>
    public class PortfolioImagePresignRequest
    {
    }
}
