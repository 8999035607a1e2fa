// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The body of an image request.
    /// </summary>
    public class ImageRequestWrapper
    {
        public ImageRequest ImageData { get; set; } = new ImageRequest();
    }
}
