using Prism.Events;

namespace Common.Infrastructure.Events.FlipRotateEvents
{
    /// <summary>
    /// Tells that the image's flips and rotation were put back.
    /// </summary>
    public class FlipRotateReseted : PubSubEvent
    {
    }
}
