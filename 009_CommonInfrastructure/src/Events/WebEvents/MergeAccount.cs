using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the merging of the user's accounts to be shown.
    /// </summary>
    public class MergeAccount : PubSubEvent
    {
    }
}
