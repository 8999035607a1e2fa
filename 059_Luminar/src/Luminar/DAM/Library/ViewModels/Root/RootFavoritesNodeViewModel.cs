using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Root;

/// <summary>
/// The root of the shortcuts (all photos, the trash and the other smart filters); the library
/// view model gives it its children.
/// </summary>
public class RootFavoritesNodeViewModel : NodeViewModel
{
    public RootFavoritesNodeViewModel(CatalogNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanDrag => false;
}
