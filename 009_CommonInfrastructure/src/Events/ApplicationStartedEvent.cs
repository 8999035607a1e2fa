using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// The program has started: its window is shown and its catalogue open.
    /// </summary>
    public class ApplicationStartedEvent : PubSubEvent
    {
    }
}
