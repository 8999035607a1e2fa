using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The mask of the current edit was drawn again.
    /// </summary>
    public class MaskChanged : PubSubEvent
    {
    }
}
