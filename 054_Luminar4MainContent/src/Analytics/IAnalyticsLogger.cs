// In this part, not in 035 that holds Luminar.DAM.Core: there the namespace would hide the Analytics class that
// 035 calls by its short name. Only this part uses it.
namespace Luminar.DAM.Core.Analytics
{
    /// <summary>
    /// Writes the analytics events to the log.
    /// </summary>
    public interface IAnalyticsLogger
    {
    }
}
