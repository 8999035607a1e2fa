using Prism.Events;

namespace Common.Core.Events.HistoryEvents
{
    /// <summary>
    /// The document moved to another history step; carries the step's id, the name of its step file.
    /// </summary>
    public class CurrentStepChanged : PubSubEvent<string>
    {
    }
}
