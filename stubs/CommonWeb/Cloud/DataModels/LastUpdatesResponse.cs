// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// When the cloud service last changed each kind of entity.
    /// </summary>
    public class LastUpdatesResponse
    {
    }
}
