using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for a link into the program (a deep link) to be opened.
    /// </summary>
    public class OpenDeeplink : PubSubEvent<string>
    {
    }
}
