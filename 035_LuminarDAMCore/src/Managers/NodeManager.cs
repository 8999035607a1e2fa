using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Holds the catalogue tree of one container; the current node is the one its navigator was
    /// last set to.
    /// </summary>
    public class NodeManager : INodeManager
    {
        public INodeNavigator NodeNavigator { get; } = new NodeNavigator();

        public CatalogNodeModel CurrentNode => NodeNavigator.CurrentNode;
    }
}
