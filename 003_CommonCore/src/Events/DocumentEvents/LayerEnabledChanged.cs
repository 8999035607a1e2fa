using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer was shown, hidden or otherwise changed its enabled state.
    /// </summary>
    public class LayerEnabledChanged : PubSubEvent<ILayer>
    {
    }
}
