using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Moves the gallery from one catalogue node to another.
    /// </summary>
    public interface INodeNavigator
    {
        CatalogNodeModel CurrentNode { get; }

        void SetCurrentNode(CatalogNodeModel nodeModel);
    }
}
