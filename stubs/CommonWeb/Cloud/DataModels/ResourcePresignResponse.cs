// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// Where to upload a resource file.
    /// </summary>
    public class ResourcePresignResponse
    {
        public string Id { get; set; }

        public string UploadUri { get; set; }
    }
}
