using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer was removed from the document; carries its ID.
    /// </summary>
    public class LayerRemoved : PubSubEvent<uint>
    {
    }
}
