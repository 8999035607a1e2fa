using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks the guided tutorial being played to start again from its first chapter.
    /// </summary>
    public class GuidedTutorialRestart : PubSubEvent
    {
    }
}
