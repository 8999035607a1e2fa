// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// Where to upload one image of a web gallery album.
    /// </summary>
    public class PortfolioImagePresignResponse
    {
        public string UploadUrl { get; set; }
    }
}
