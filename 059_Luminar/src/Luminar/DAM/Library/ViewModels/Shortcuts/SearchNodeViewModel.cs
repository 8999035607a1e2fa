using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Shortcuts;

/// <summary>
/// The shortcut to the last search's photos; hidden while it has none.
/// </summary>
public class SearchNodeViewModel : NodeViewModel
{
    public SearchNodeViewModel(CatalogNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanDrag => false;

    public override bool HideIfEmpty => true;
}
