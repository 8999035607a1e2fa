// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// Where to upload the images of a web gallery album.
    /// </summary>
    public class PortfolioImagePresignResponseWrapper
    {
        /// <summary> One upload address for each image of the request, in its order. </summary>
        public System.Collections.Generic.List<PortfolioImagePresignResponse> Images { get; set; } = new();
    }
}
