using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Shortcuts;

/// <summary>
/// The shortcut to all the photos of the catalogue.
/// </summary>
public class AllPhotosNodeViewModel : NodeViewModel
{
    public AllPhotosNodeViewModel(CatalogNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanDrag => false;
}
