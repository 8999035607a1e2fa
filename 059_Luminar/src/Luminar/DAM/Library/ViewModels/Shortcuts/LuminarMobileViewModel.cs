using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Shortcuts;

/// <summary>
/// The shortcut to the photos of the mobile app (the cloud catalogue's node, which replaces the model when that catalogue is loaded); shown only where the licence allows it.
/// </summary>
public class LuminarMobileViewModel : NodeViewModel
{
    public LuminarMobileViewModel(CatalogNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanDrag => false;
}
