namespace Luminar.DAM.Core.Analytics.Events.Loggers
{
    /// <summary>
    /// Writes the analytics events to the log.
    /// </summary>
    public class AnalyticsLogger : IAnalyticsLogger
    {
    }
}
