using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// The web page shown over the program was closed.
    /// </summary>
    public class HideWebScreen : PubSubEvent
    {
    }
}
