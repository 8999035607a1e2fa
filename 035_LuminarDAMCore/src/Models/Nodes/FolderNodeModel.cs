using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// A folder of the catalogue, and a target that images are imported into.
    /// </summary>
    public class FolderNodeModel : CatalogNodeModel
    {
        public FolderNodeModel(string name, CatalogNodeModel parent, INodeManager nodeManager)
            : base(parent, nodeManager)
        {
            Name = name;
        }
    }
}
