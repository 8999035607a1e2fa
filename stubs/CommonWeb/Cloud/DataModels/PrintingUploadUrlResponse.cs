// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// Where to upload a photo to print, and the print lab's id of it.
    /// </summary>
    public class PrintingUploadUrlResponse
    {
        public string UploadUri { get; set; }

        public string ImageId { get; set; }
    }
}
