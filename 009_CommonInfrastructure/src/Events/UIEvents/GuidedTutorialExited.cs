using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks the guided tutorial being played to quit.
    /// </summary>
    public class GuidedTutorialExited : PubSubEvent
    {
    }
}
