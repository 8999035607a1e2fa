using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Asks the filters panel to save the current filters as a new preset.
    /// </summary>
    public class CreateNewPreset : PubSubEvent
    {
    }
}
