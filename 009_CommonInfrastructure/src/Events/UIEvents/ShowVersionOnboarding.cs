using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks to show the new version's onboarding.
    /// </summary>
    public class ShowVersionOnboarding : PubSubEvent
    {
    }
}
