using Common.Core.DataModels.Parameters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer was moved over another.
    /// </summary>
    public class LayerMoved : PubSubEvent<LayerMovedParameters>
    {
    }
}
