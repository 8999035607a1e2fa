using Common.Core.DataModels.Parameters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A filter's mask was rendered again.
    /// </summary>
    public class FilterMaskChanged : PubSubEvent<MaskChangedParameters>
    {
    }
}
