using Common.Web.Interfaces;

namespace Common.Web.Models
{
    /// <summary>
    /// An analytics sender, a plain stand-in: the statistics server is not here, and it sends
    /// nothing.
    /// </summary>
    public class OfflineAnalytic : IOfflineAnalytic
    {
    }
}
