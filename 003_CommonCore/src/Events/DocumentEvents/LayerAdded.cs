using Common.Core.DataModels.Parameters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer was added to the document.
    /// </summary>
    public class LayerAdded : PubSubEvent<LayerAddedParameters>
    {
    }
}
