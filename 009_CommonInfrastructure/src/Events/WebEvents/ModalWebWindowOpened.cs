using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Published when a modal window opens over the main window.
    /// </summary>
    public class ModalWebWindowOpened : PubSubEvent
    {
    }
}
