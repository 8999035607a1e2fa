using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks the first-run tour to start from its first page.
    /// </summary>
    public class ShowOnboarding : PubSubEvent
    {
    }
}
