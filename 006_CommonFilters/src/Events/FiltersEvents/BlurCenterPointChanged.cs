using Prism.Events;

namespace Common.Filters.Events.FiltersEvents
{
    /// <summary>
    /// The blur filter's centre moved (its X and Y values changed).
    /// </summary>
    public class BlurCenterPointChanged : PubSubEvent<FilterChangedParameters>
    {
    }
}
