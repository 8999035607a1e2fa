/*
 * The parentless root of the web pages tree. It shows the caption it is given, builds its page
 * subtree when constructed, and cannot be dragged; unlike the albums root, its CanCreateCollection
 * stays false.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels.Root;

/// <summary>
/// The root of the web pages: the account's portfolio albums.
/// </summary>
public class RootWebPagesNodeViewModel : NodeViewModel
{
    public RootWebPagesNodeViewModel(WebPageNodeModel model, string caption, IDialogCreator dialogCreator, MainContainer mainContainer,
        IDispatcher dispatcher, IWebPagesManager webPagesManager, IOnlineUrls onlineUrls, IPathsProvider pathsProvider,
        ILicenseChecker licenseChecker, IExtensionsManager extensionsManager)
        : base(model, null, dispatcher)
    {
        Caption = caption;
        // Runs after the caption is set, and the whole page subtree is built at once.
        PopulateWithChildNodes(this);
    }

    public override bool CanDrag => false;

    protected override NodeViewModel CreateChildViewModel(CatalogNodeModel childModel)
    {
        // Only web page models become children; every other kind returns null and is dropped.
        return childModel is WebPageNodeModel page ? new WebPageNodeViewModel(page, this, _dispatcher) : null;
    }
}
