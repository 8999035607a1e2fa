using Prism.Events;

namespace Common.Infrastructure.Events.TopToolbarEnabledEvents
{
    /// <summary>
    /// Turns the split (side-by-side) compare on or off.
    /// </summary>
    public class SplitCompareEnabled : PubSubEvent<bool>
    {
    }
}
