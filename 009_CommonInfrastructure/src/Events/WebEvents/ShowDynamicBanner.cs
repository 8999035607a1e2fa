using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the dynamic banner to be fetched and shown; the payload is the launch number of the program.
    /// </summary>
    public class ShowDynamicBanner : PubSubEvent<int>
    {
    }
}
