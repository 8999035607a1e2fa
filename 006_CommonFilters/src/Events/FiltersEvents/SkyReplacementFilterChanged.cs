using Prism.Events;

namespace Common.Filters.Events.FiltersEvents
{
    /// <summary>
    /// The tool to place the sky's horizon on the image was entered.
    /// </summary>
    public class SkyReplacementFilterChanged : PubSubEvent<FilterChangedParameters>
    {
    }
}
