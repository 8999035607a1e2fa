using Common.Core.DataModels.Parameters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer's mask was rendered again.
    /// </summary>
    public class LayerMaskChanged : PubSubEvent<MaskChangedParameters>
    {
    }
}
