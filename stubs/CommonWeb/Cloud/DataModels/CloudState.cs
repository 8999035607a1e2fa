// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.
using System.Collections.Generic;

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// An edit state as the cloud service keeps it.
    /// </summary>
    public class CloudState
    {
        public string Id { get; set; }

        /// <summary>
        /// The state's guid in the catalogue.
        /// </summary>
        public string ExtId { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The edit state and its crop as the service sends them (JSON).
        /// </summary>
        public object StateInfo { get; set; }

        public object CropInfo { get; set; }

        public List<string> ResourceIds { get; set; }

        public long UpdatedAt { get; set; }

        public long? DeletedAt { get; set; }
    }
}
