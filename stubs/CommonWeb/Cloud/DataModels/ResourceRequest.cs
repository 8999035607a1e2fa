// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// A resource file sent to the cloud service.
    /// </summary>
    public class ResourceRequest
    {
        public string FileName { get; set; }

        public long? DeletedAt { get; set; }
    }
}
