using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Raised when the AI assistant's input takes (true) or loses the keyboard focus, so that shortcuts are locked meanwhile.
    /// </summary>
    public class AiAssistantInputFocusChanged : PubSubEvent<bool>
    {
    }
}
