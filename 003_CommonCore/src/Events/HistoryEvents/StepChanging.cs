using Prism.Events;

namespace Common.Core.Events.HistoryEvents
{
    /// <summary>
    /// True while the document is being moved to another history step, false once it is there.
    /// </summary>
    public class StepChanging : PubSubEvent<bool>
    {
    }
}
