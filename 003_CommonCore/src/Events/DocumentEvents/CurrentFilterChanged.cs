using Common.Core.Interfaces.Filters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// Another filter of the document was selected; null when none is.
    /// </summary>
    public class CurrentFilterChanged : PubSubEvent<IFilterDTO>
    {
    }
}
