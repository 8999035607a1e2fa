// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The body of a resource request.
    /// </summary>
    public class ResourceRequestWrapper
    {
        public ResourceRequest ResourceData { get; set; } = new ResourceRequest();
    }
}
