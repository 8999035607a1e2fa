using Prism.Events;

namespace Common.Infrastructure.Events.PanelsVisibility
{
    /// <summary>
    /// The looks panel was shown (true) or hidden (false).
    /// </summary>
    public class PresetsPanelVisibilityChanged : PubSubEvent<bool>
    {
    }
}
