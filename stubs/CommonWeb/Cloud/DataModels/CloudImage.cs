// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// An image the cloud keeps: its id, its file's name, and when it was deleted there.
    /// </summary>
    public class CloudImage
    {
        public string Id { get; set; }

        public string FileName { get; set; }

        public long? DeletedAt { get; set; }

        /// <summary>
        /// The image's guid in the catalogue, its current edit state's cloud id, and when it was
        /// imported and last changed (Unix seconds).
        /// </summary>
        public string ExtId { get; set; }

        public string StateId { get; set; }

        public long ImportDate { get; set; }

        public long? ModificationDate { get; set; }
    }
}
