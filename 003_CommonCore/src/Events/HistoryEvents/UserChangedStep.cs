using Prism.Events;

namespace Common.Core.Events.HistoryEvents
{
    /// <summary>
    /// The user moved to another history step; true when the panels may update from it.
    /// </summary>
    public class UserChangedStep : PubSubEvent<bool>
    {
    }
}
