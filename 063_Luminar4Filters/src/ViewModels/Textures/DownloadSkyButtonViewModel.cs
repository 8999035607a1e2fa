/*
 * Button item whose DownloadMoreTextures override publishes a ShowMarketplaceShop event for the
 * skies category through the Prism event aggregator. It then sends the GetMoreSkies analytics
 * event.
 */
using Common.Localizer.Helpers;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Prism.Events;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class DownloadSkyButtonViewModel : BaseDownloadMoreTexturesButtonViewModel
    {
        private const string MarketplaceCategory = "skies";

        private readonly IEventAggregator _eventAggregator;

        public override string Header => TranslatorExtension.Translate("Get More Skies");

        public DownloadSkyButtonViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        protected override void DownloadMoreTextures()
        {
            // The first argument is null, so only the category is filled in.
            var eventArgs = new MarketplaceShopEventArgs(null, MarketplaceCategory);
            // The event is published before the analytics call.
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(eventArgs);

            Analytics.Send(AnalyticsEventsEnum.GetMoreSkies);
        }
    }
}
