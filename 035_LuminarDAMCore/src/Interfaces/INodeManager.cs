using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Holds the catalogue tree and the node that the gallery shows.
    /// </summary>
    public interface INodeManager
    {
        INodeNavigator NodeNavigator { get; }

        CatalogNodeModel CurrentNode { get; }
    }
}
