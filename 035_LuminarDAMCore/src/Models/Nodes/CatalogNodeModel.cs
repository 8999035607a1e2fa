using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// Base of every node of the catalogue tree: folders, albums, smart filters and the rest.
    /// </summary>
    public abstract class CatalogNodeModel
    {
        protected CatalogNodeModel(CatalogNodeModel parent, INodeManager nodeManager)
        {
            Parent = parent;
            NodeManager = nodeManager;
        }

        public CatalogNodeModel Parent { get; }

        public INodeManager NodeManager { get; }

        public virtual string Name { get; protected set; }
    }
}
