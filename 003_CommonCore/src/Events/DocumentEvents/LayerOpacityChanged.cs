using Common.Core.DataModels.Parameters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer's opacity changed.
    /// </summary>
    public class LayerOpacityChanged : PubSubEvent<LayerOpacityChangedParameters>
    {
    }
}
