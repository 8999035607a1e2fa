using Prism.Events;

namespace Common.Core.Events.HistoryEvents
{
    /// <summary>
    /// The document's history was loaded.
    /// </summary>
    public class HistoryLoaded : PubSubEvent
    {
    }
}
