using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.EventArgs
{
    /// <summary>
    /// A node left the catalogue tree.
    /// </summary>
    public class NodeRemovedArgs
    {
        public NodeRemovedArgs(CatalogNodeModel node)
        {
            Node = node;
        }

        public CatalogNodeModel Node { get; }
    }
}
