using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks to close the new version's onboarding.
    /// </summary>
    public class HideVersionOnboarding : PubSubEvent
    {
    }
}
