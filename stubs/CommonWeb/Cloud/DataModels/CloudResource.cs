// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// A resource file of an edit state as the cloud service keeps it.
    /// </summary>
    public class CloudResource
    {
        public string Id { get; set; }

        public string FileName { get; set; }

        public long UpdatedAt { get; set; }

        public long? DeletedAt { get; set; }
    }
}
