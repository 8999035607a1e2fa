using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels;

/// <summary>
/// An album in the library's tree, with the albums in it: images dropped on it join it, and it
/// is created in, renamed and removed from the catalogue.
/// </summary>
public class CollectionNodeViewModel : NodeViewModel
{
    public CollectionNodeViewModel(CollectionNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanCreateCollection => true;

    public override bool CanRename => true;

    public override bool CanRemove => true;

    protected override NodeViewModel CreateChildViewModel(CatalogNodeModel childModel)
    {
        return childModel is CollectionNodeModel collection ? new CollectionNodeViewModel(collection, this, _dispatcher) : null;
    }
}
