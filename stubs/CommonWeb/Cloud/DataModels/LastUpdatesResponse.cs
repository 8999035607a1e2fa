// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// When the cloud service last changed each kind of entity, how full the user's storage is,
    /// and how long to wait before asking again (in seconds).
    /// </summary>
    public class LastUpdatesResponse
    {
        public long? Image { get; set; }

        public long? State { get; set; }

        public long? Resource { get; set; }

        public StorageSize StorageSize { get; set; }

        public int? SyncTimeout { get; set; }
    }

    /// <summary>
    /// The user's cloud storage, in megabytes.
    /// </summary>
    public class StorageSize
    {
        public double MemoryLimit { get; set; }

        public double UsedMemory { get; set; }
    }
}
