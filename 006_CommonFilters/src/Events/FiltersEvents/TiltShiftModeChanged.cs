using Prism.Events;

namespace Common.Filters.Events.FiltersEvents
{
    /// <summary>
    /// The tool to place the blur filter's tilt-shift band on the image was entered.
    /// </summary>
    public class TiltShiftModeChanged : PubSubEvent<FilterChangedParameters>
    {
    }
}
