using Prism.Events;

namespace Common.Infrastructure.Events.LayersEvents
{
    /// <summary>
    /// A layer was moved to another place in the image.
    /// </summary>
    public class LayerMoved : PubSubEvent
    {
    }
}
