using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The filters of a layer were changed, as when a look is applied to it.
    /// </summary>
    public class FiltersInLayerChanged : PubSubEvent<ILayer>
    {
    }
}
