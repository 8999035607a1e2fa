using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// Asks for a look pack to be imported: the one given at launch, or else one the user picks.
    /// </summary>
    public class LoadNewGroup : PubSubEvent
    {
    }
}
