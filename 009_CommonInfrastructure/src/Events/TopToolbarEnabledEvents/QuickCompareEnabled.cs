using Prism.Events;

namespace Common.Infrastructure.Events.TopToolbarEnabledEvents
{
    /// <summary>
    /// Turns the top toolbar's quick compare on or off.
    /// </summary>
    public class QuickCompareEnabled : PubSubEvent<bool>
    {
    }
}
