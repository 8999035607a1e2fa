using Prism.Events;

namespace Common.Infrastructure.Events.LicenseEvents
{
    /// <summary>
    /// Asks for the upgrade offer to be shown (a lite or free licence).
    /// </summary>
    public class ShowUpgrade : PubSubEvent
    {
    }
}
