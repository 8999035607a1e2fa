// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// An album to create on the cloud service.
    /// </summary>
    public class AlbumRequest
    {
        public string Title { get; set; }

        public string ExtId { get; set; }

        public long? DeletedAt { get; set; }
    }
}
