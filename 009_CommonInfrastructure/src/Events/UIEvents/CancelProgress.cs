using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// The user asked to cancel the operation whose progress is shown.
    /// </summary>
    public class CancelProgress : PubSubEvent
    {
    }
}
