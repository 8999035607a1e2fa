using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Models.Nodes;
using Common.Infrastructure.ApplicationEnvironment;
using Prism.Events;

namespace Luminar.UI.ViewModels.EmptyState;

public class EmptyTrashStateViewModel : BaseEmptyStateViewModel
{
    public EmptyTrashStateViewModel(
        MainContainer mainContainer,
        IEventAggregator eventAggregator,
        IDispatcher dispatcher) : base(mainContainer, eventAggregator, dispatcher)
    {
    }

    /// <summary>
    /// Trash is a smart filter flagged by IsTrash, so the same node type also appears elsewhere
    /// excluded by that flag.
    /// </summary>
    protected override bool IsEmptyState(CatalogNodeModel currentNode) => 
        currentNode is SmartFilterNodeModel smartFilterNode && smartFilterNode.IsTrash && !currentNode.HasImages();
}
