using Prism.Events;

namespace Common.Filters.Events.FiltersEvents
{
    /// <summary>
    /// The sun rays filter's centre moved (its X and Y values changed).
    /// </summary>
    public class SunRaysCenterPointChanged : PubSubEvent<FilterChangedParameters>
    {
    }
}
