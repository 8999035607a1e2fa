using Prism.Events;

namespace Common.Infrastructure.Events.PanelsVisibility
{
    /// <summary>
    /// The film strip (left panel) was shown (true) or hidden (false).
    /// </summary>
    public class FilmStripVisibilityChanged : PubSubEvent<bool>
    {
    }
}
