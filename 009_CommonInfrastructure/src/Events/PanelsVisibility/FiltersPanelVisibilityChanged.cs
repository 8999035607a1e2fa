using Prism.Events;

namespace Common.Infrastructure.Events.PanelsVisibility
{
    /// <summary>
    /// The panel for adding filters was shown (true) or hidden (false).
    /// </summary>
    public class FiltersPanelVisibilityChanged : PubSubEvent<bool>
    {
    }
}
