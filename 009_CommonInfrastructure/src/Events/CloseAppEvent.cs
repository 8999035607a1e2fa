using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// Tells that the program is closing.
    /// </summary>
    public class CloseAppEvent : PubSubEvent
    {
    }
}
