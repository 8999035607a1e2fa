using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// The smart search was turned on (true) or off in the preferences.
    /// </summary>
    public class SmartSearchOptionChangedEvent : PubSubEvent<bool>
    {
    }
}
