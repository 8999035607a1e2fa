using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Hides the progress indicator.
    /// </summary>
    public class HideProgress : PubSubEvent
    {
    }
}
