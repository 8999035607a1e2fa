using Common.Web.Interfaces;

namespace Common.Web.Models
{
    /// <summary>
    /// Whether crash reports may be sent; nothing here asks it.
    /// </summary>
    public class SentryLoggerValidator : ISentryLoggerValidator
    {
    }
}
