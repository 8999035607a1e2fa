// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// An image as the cloud service keeps it.
    /// </summary>
    public class CloudImage
    {
    }
}
