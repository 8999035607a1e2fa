using Common.Infrastructure.Models.FlipRotate;
using Prism.Events;

namespace Common.Infrastructure.Events.FlipRotateEvents
{
    /// <summary>
    /// Tells that the image was flipped or rotated, with its new flip and rotation.
    /// </summary>
    public class FlipRotateChanged : PubSubEvent<FlipRotateInfo>
    {
    }
}
