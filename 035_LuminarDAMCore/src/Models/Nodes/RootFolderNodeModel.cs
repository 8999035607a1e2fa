using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// The root of the catalogue's folders: the folders added to the catalogue are its children.
    /// </summary>
    public class RootFolderNodeModel : FolderNodeModel
    {
        public RootFolderNodeModel(INodeManager nodeManager, ContainerEventManager containerEventManager)
            : base(null, null, null, nodeManager, containerEventManager)
        {
            _name = "Folders";
        }

        public override bool GetIsDropAllowed()
        {
            return false;
        }
    }
}
