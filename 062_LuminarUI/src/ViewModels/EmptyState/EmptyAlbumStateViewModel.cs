/*
 * Supplies the empty-album test to the shared empty-state base: it holds only when the current
 * node is a collection node whose HasImages reports no images, and any other node type, including
 * null, yields false.
 */
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Models.Nodes;
using Common.Infrastructure.ApplicationEnvironment;
using Prism.Events;

namespace Luminar.UI.ViewModels.EmptyState;

public class EmptyAlbumStateViewModel : BaseEmptyStateViewModel
{
    public EmptyAlbumStateViewModel(
        MainContainer mainContainer,
        IEventAggregator eventAggregator,
        IDispatcher dispatcher) : base(mainContainer, eventAggregator, dispatcher)
    {
    }

    protected override bool IsEmptyState(CatalogNodeModel currentNode) => 
        currentNode is CollectionNodeModel collectionNode && !collectionNode.HasImages();
}
