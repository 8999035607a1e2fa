using Prism.Events;

namespace Common.Infrastructure.Events.PanelsVisibility
{
    /// <summary>
    /// The image attributes panel was shown (true) or hidden (false).
    /// </summary>
    public class ImageAttributesPanelVisibilityChanged : PubSubEvent<bool>
    {
    }
}
