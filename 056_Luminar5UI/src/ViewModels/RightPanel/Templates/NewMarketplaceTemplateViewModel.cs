/*
 * View model for one marketplace template card. It formats the author and image address once at
 * construction. Its command publishes the card's link to open the extensions shop and sends an
 * analytics event with the template name.
 */
using System.Windows.Input;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Logics.Special;
using Common.MVVM;
using Common.Web.Helpers;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Templates;

public class NewMarketplaceTemplateViewModel : ObservableItem
{
    private string _name;
    private string _author;
    private string _link;
    private DelegateCommand _showInMarketplaceCommand;
    private IEventAggregator _eventAggregator;

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string Author
    {
        get => _author;
        set => SetProperty(ref _author, value);
    }

    public string Link
    {
        get => _link;
        set => SetProperty(ref _link, value);
    }

    public string Image { get; set; }

    public ICommand ShowInMarketplaceCommand
    {
        get { return _showInMarketplaceCommand ?? (_showInMarketplaceCommand = new DelegateCommand(OnShowInMarketplaceCommandExecute)); }
    }

    public NewMarketplaceTemplateViewModel(IEventAggregator eventAggregator, string name, string author, string link, string image)
    {
        _eventAggregator = eventAggregator;

        Name = name;
        // Stored already formatted, so an input of X is displayed as "by X".
        Author = $"by {author}";
        Link = link;
        Image = "https:" + image;
    }

    private void OnShowInMarketplaceCommandExecute()
    {
        // Publishes the current Link value, and the analytics event records the template by its
        // Name.
        _eventAggregator.GetEvent<ShowExtensionsShopWithLink>().Publish(Link);

        Analytics.Send(AnalyticsEventsEnum.ShowMarketplaceTemplate, Name);
    }
}
