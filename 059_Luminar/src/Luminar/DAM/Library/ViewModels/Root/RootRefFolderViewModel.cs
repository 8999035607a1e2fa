using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Root;

/// <summary>
/// The root of the folders added to the catalogue.
/// </summary>
public class RootRefFolderViewModel : NodeViewModel
{
    public RootRefFolderViewModel(IDispatcher dispatcher, IImageComposerStorage imageComposerStorage, FolderNodeModel model, string caption)
        : base(model, null, dispatcher)
    {
        Caption = caption;
    }

    public override bool CanDrag => false;

    /// <summary>
    /// Makes the view models of the folders, with the folders in them.
    /// </summary>
    public void CreateChildren()
    {
        Children.Clear();
        PopulateWithChildNodes(this);
    }

    protected override NodeViewModel CreateChildViewModel(CatalogNodeModel childModel)
    {
        return childModel is FolderNodeModel folder ? new FolderNodeViewModel(folder, this, _dispatcher) : null;
    }
}
