using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks the new version's onboarding to go on to its next step.
    /// </summary>
    public class GoNextVersionOnboarding : PubSubEvent
    {
    }
}
