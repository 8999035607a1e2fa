namespace Common.Infrastructure.Enums.Analytics
{
    /// <summary>
    /// The technical reports sent to analytics.
    /// </summary>
    public enum TechnicalAnalyticsName
    {
        Export,
        HighLighter,
        OnOpen
    }
}
