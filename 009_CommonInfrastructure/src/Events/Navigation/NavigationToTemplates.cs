using Prism.Events;

namespace Common.Infrastructure.Events.Navigation
{
    /// <summary>
    /// Asks the presets panel to show the user's own collections.
    /// </summary>
    public class NavigationToTemplates : PubSubEvent
    {
    }
}
