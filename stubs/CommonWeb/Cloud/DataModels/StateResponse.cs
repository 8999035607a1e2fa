// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The cloud service's answer to a saved state.
    /// </summary>
    public class StateResponse
    {
        /// <summary>
        /// The saved state's id in the cloud.
        /// </summary>
        public string Id { get; set; }
    }
}
