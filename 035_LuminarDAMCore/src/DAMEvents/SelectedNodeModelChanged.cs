using Luminar.DAM.Core.Models.Nodes;
using Prism.Events;

namespace Luminar.DAM.Core.DAMEvents
{
    /// <summary>
    /// The gallery shows another node of the catalogue tree.
    /// </summary>
    public class SelectedNodeModelChanged : PubSubEvent<CatalogNodeModel>
    {
    }
}
