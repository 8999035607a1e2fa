using Common.Infrastructure.Events.EventArgs;
using Prism.Events;

namespace Common.Infrastructure.Events.PanelsVisibility
{
    /// <summary>
    /// The library's right panel was shown or hidden, with or without animation.
    /// </summary>
    public class LibraryRightPanelVisibilityChanged : PubSubEvent<LibraryRightPanelVisibilityArgs>
    {
    }
}
