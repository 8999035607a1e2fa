using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks every view to block user input while an operation runs.
    /// </summary>
    public class BlockUI : PubSubEvent
    {
    }
}
