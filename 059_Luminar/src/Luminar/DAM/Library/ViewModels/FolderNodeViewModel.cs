using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels;

/// <summary>
/// A folder of the catalogue in the library's tree, with the folders in it. A folder on disk
/// that can be reached is renamed there; a folder added to the catalogue is taken out of it with
/// its images (the files stay).
/// </summary>
public class FolderNodeViewModel : NodeViewModel
{
    public FolderNodeViewModel(FolderNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public FolderNodeModel FolderModel => (FolderNodeModel)Model;

    public override bool CanRename => FolderModel.IsAccessible;

    public override bool CanRemove => FolderModel.IsRefFolder && Model.NodeManager is NodeManager;

    protected override NodeViewModel CreateChildViewModel(CatalogNodeModel childModel)
    {
        return childModel is FolderNodeModel folder ? new FolderNodeViewModel(folder, this, _dispatcher) : null;
    }

    protected override void RemoveCommandExecute()
    {
        ((NodeManager)Model.NodeManager).RemoveRefFolderAsync(FolderModel).DontAwaitLogError();
    }
}
