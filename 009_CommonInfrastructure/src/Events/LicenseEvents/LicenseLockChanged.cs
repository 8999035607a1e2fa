using Prism.Events;

namespace Common.Infrastructure.Events.LicenseEvents
{
    /// <summary>
    /// The licence's hold on the program changed: true while only the licence screens may be used.
    /// </summary>
    public class LicenseLockChanged : PubSubEvent<bool>
    {
    }
}
