// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The body of a state deletion.
    /// </summary>
    public class StateDeleteRequestWrapper
    {
        public StateRequest StateData { get; set; } = new StateRequest();
    }
}
