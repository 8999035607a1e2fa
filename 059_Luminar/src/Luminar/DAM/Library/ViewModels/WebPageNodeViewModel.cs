using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Library.ViewModels;

/// <summary>
/// A web page (a portfolio album of the account) in the library's tree; removing it deletes the
/// album on the service.
/// </summary>
public class WebPageNodeViewModel : NodeViewModel
{
    public WebPageNodeViewModel(WebPageNodeModel model, NodeViewModel parent, IDispatcher dispatcher)
        : base(model, parent, dispatcher)
    {
    }

    public override bool CanDrag => false;

    public override bool CanRemove => true;

    protected override void RemoveCommandExecute()
    {
        ((WebPageNodeModel)Model).RemoveAlbum();
    }
}
