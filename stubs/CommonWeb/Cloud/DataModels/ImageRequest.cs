// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// An image's record sent to the cloud service.
    /// </summary>
    public class ImageRequest
    {
        public string ExtId { get; set; }

        public string FileName { get; set; }

        public string StateId { get; set; }

        public long? DeletedAt { get; set; }
    }
}
