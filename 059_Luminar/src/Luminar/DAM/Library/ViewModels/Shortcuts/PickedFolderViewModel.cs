using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Shortcuts;

/// <summary>
/// The shortcut to the favourite (picked) photos.
/// </summary>
public class PickedFolderViewModel : NodeViewModel
{
    public PickedFolderViewModel(CatalogNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanDrag => false;
}
