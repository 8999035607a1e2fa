using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Tells that the masking tab of the open tool has been left.
    /// </summary>
    public class FilterMaskingTabUnloaded : PubSubEvent
    {
    }
}
