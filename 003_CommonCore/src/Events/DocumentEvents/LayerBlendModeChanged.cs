using Common.Core.DataModels.Parameters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer's blend mode changed.
    /// </summary>
    public class LayerBlendModeChanged : PubSubEvent<LayerBlendModeChangedParameters>
    {
    }
}
