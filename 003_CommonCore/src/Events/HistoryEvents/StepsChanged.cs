using System.Collections.Generic;
using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.HistoryEvents
{
    /// <summary>
    /// The document's history steps, newest first, after a step was added, dropped or loaded.
    /// </summary>
    public class StepsChanged : PubSubEvent<IEnumerable<IHistoryStepInfo>>
    {
    }
}
