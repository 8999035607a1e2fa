using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Models.Nodes;
using Common.Infrastructure.ApplicationEnvironment;
using Prism.Events;

namespace Luminar.UI.ViewModels.EmptyState;

public class EmptyFolderStateViewModel : BaseEmptyStateViewModel
{
    public EmptyFolderStateViewModel(
        MainContainer mainContainer,
        IEventAggregator eventAggregator,
        IDispatcher dispatcher) : base(mainContainer, eventAggregator, dispatcher)
    {
    }

    /// <summary>
    /// The root folder is excluded, so the empty-folder panel appears only for child folders.
    /// </summary>
    protected override bool IsEmptyState(CatalogNodeModel currentNode) => 
        currentNode is FolderNodeModel folderNode && currentNode is not RootFolderNodeModel && !folderNode.HasImages();
}
