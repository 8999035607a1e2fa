using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for a web page to be shown over the program.
    /// </summary>
    public class ShowWebScreen : PubSubEvent<WebScreenType>
    {
    }
}
