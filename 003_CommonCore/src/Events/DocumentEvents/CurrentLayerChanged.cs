using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// Another layer of the current document became the current one.
    /// </summary>
    public class CurrentLayerChanged : PubSubEvent<ILayer>
    {
    }
}
