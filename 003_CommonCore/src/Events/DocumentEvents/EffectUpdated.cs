using Common.Core.DataModels.Filters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// An effect of a filter took a new value.
    /// </summary>
    public class EffectUpdated : PubSubEvent<EffectUpdatedParameters>
    {
    }
}
