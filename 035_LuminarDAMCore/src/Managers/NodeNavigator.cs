using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Keeps the node that the gallery shows.
    /// </summary>
    public class NodeNavigator : INodeNavigator
    {
        public CatalogNodeModel CurrentNode { get; private set; }

        public void SetCurrentNode(CatalogNodeModel nodeModel)
        {
            CurrentNode = nodeModel;
        }
    }
}
