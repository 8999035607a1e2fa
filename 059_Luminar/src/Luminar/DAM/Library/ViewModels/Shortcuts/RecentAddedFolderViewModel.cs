using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Shortcuts;

/// <summary>
/// The shortcut to the photos added lately.
/// </summary>
public class RecentAddedFolderViewModel : NodeViewModel
{
    public RecentAddedFolderViewModel(CatalogNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanDrag => false;
}
