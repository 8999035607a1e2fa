using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Published when the guided tutorial being played has run through its last chapter.
    /// </summary>
    public class GuidedTutorialCompleted : PubSubEvent
    {
    }
}
