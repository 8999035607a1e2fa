using Prism.Events;

namespace Common.Filters.Events.FiltersEvents
{
    /// <summary>
    /// The blur filter's tilt-shift band was read again.
    /// </summary>
    public class TiltShiftChanged : PubSubEvent<FilterChangedParameters>
    {
    }
}
