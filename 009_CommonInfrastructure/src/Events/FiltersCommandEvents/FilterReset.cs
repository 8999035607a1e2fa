using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Tells that the values of the open tool have been returned to their defaults.
    /// </summary>
    public class FilterReset : PubSubEvent
    {
    }
}
