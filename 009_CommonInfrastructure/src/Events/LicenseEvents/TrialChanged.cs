using Prism.Events;

namespace Common.Infrastructure.Events.LicenseEvents
{
    /// <summary>
    /// The licence's trial state may have changed: its readers look again.
    /// </summary>
    public class TrialChanged : PubSubEvent
    {
    }
}
