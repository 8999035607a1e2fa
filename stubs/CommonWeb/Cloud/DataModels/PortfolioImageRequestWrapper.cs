// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.
using System.Collections.Generic;

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The images to upload to a web gallery album.
    /// </summary>
    public class PortfolioImageRequestWrapper
    {
        public List<PortfolioImagePresignRequest> Images { get; set; }
    }
}
