/*
 * The parentless root of the albums tree. It shows the caption it is given instead of the model's
 * title, permits creating albums while it has a model, and builds its whole album subtree when
 * constructed.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Root;

/// <summary>
/// The root of the albums: it lists the albums, with those in them, and creates new ones.
/// </summary>
public class RootCollectionNodeViewModel : NodeViewModel
{
    public RootCollectionNodeViewModel(CollectionNodeModel model, string caption, IDialogCreator dialogCreator, MainContainer mainContainer,
        IWebPagesManager webPagesManager, IDispatcher dispatcher, ILicenseChecker licenseChecker, IExtensionsManager extensionsManager)
        : base(model, null, dispatcher)
    {
        // Assigned after the base constructor so it replaces the title SetModel filled in, though
        // a later TitleChanged from the model would overwrite it.
        Caption = caption;
        PopulateWithChildNodes(this);
    }

    public override bool CanDrag => false;

    public override bool CanCreateCollection => Model != null;

    protected override NodeViewModel CreateChildViewModel(CatalogNodeModel childModel)
    {
        // Only collection models become children; every other kind returns null, which AddChild
        // ignores.
        return childModel is CollectionNodeModel collection ? new CollectionNodeViewModel(collection, this, _dispatcher) : null;
    }
}
