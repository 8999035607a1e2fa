using Prism.Events;

namespace Common.Filters.Events.FiltersEvents
{
    /// <summary>
    /// The tool to place the blur filter's centre on the image was entered.
    /// </summary>
    public class PlaceBlurCenterModeChanged : PubSubEvent<FilterChangedParameters>
    {
    }
}
