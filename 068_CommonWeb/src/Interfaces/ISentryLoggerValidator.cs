namespace Common.Web.Interfaces
{
    /// <summary>
    /// Whether crash reports may be sent.
    /// </summary>
    public interface ISentryLoggerValidator
    {
    }
}
