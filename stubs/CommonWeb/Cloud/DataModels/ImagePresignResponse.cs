// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// Where to upload an image's file.
    /// </summary>
    public class ImagePresignResponse
    {
        public string UploadUri { get; set; }
    }
}
