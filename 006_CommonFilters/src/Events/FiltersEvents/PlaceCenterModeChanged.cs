using Prism.Events;

namespace Common.Filters.Events.FiltersEvents
{
    /// <summary>
    /// The tool to pick a filter's subject on the image was entered.
    /// </summary>
    public class PlaceCenterModeChanged : PubSubEvent<FilterChangedParameters>
    {
    }
}
