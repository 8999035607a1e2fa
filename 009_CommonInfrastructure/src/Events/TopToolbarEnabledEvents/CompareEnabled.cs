using Prism.Events;

namespace Common.Infrastructure.Events.TopToolbarEnabledEvents
{
    /// <summary>
    /// Turns the top toolbar's compare on or off.
    /// </summary>
    public class CompareEnabled : PubSubEvent<bool>
    {
    }
}
