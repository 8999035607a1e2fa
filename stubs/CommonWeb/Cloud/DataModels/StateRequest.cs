// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.
using System.Collections.Generic;

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// An edit state sent to the cloud service.
    /// </summary>
    public class StateRequest
    {
        public string ExtId { get; set; }

        public string Version { get; set; }

        public List<string> ResourceIds { get; set; }

        public long? DeletedAt { get; set; }
    }
}
