using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Tells whether a guided tutorial is being played (true when it starts, false when it ends).
    /// </summary>
    public class GuidedTutorialActiveChanged : PubSubEvent<bool>
    {
    }
}
