using Prism.Events;

namespace Common.Infrastructure.Events.PanelsVisibility
{
    /// <summary>
    /// The right panel was shown (true) or hidden (false).
    /// </summary>
    public class RightPanelVisibilityChanged : PubSubEvent<bool>
    {
    }
}
