/*
 * Texture item that stands for the sky marketplace rather than an actual texture. It reports the
 * fixed category string as its name, full name and category, and is never custom. It exposes a
 * command that publishes a ShowMarketplaceShop event for that category and then sends the
 * GetMoreSkies analytics event.
 */
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Filters.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class MarketplaceSkyViewModel : ITextureItem
    {
        private const string MarketplaceCategory = "skies";

        private readonly IEventAggregator _eventAggregator;

        private DelegateCommand _openSkiesMarketplaceCommand;

        public MarketplaceSkyViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// The command is created lazily on its first read and reused for every later read.
        /// </summary>
        public DelegateCommand OpenSkiesMarketplaceCommand => _openSkiesMarketplaceCommand ?? (_openSkiesMarketplaceCommand = new DelegateCommand(OpenSkiesMarketplaceCommandExecute));
        public bool IsCustom => false;
        public string FullName => MarketplaceCategory;
        public string Name => MarketplaceCategory;
        public string Category => MarketplaceCategory;

        private void OpenSkiesMarketplaceCommandExecute()
        {
            var eventArgs = new MarketplaceShopEventArgs(null, MarketplaceCategory);
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(eventArgs);

            Analytics.Send(AnalyticsEventsEnum.GetMoreSkies);
        }
    }
}
