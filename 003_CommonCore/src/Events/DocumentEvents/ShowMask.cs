using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// Whether the current layout's mask is shown over the image.
    /// </summary>
    public class ShowMask : PubSubEvent<bool>
    {
    }
}
