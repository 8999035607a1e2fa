using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks the AI assistant's chat to show or hide.
    /// </summary>
    public class ToggleAiAssistantEvent : PubSubEvent
    {
    }
}
