using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Published when the modal window over the main window has closed.
    /// </summary>
    public class ModalWebWindowClosed : PubSubEvent
    {
    }
}
