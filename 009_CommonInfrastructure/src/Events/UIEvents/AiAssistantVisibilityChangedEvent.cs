using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Raised when the AI assistant's chat is shown (true) or hidden.
    /// </summary>
    public class AiAssistantVisibilityChangedEvent : PubSubEvent<bool>
    {
    }
}
