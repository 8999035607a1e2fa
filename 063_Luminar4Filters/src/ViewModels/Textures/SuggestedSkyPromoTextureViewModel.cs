/*
 * Suggested sky tile that stands for a marketplace item. Clicking it sends the SuggestedSkyClick
 * analytics event and publishes ShowMarketplaceShop with the item's Identifier, and does not call
 * base.LoadFile.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar4.Filters.Models.Textures;
using Prism.Events;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class SuggestedSkyPromoTextureViewModel : SkyTextureViewModel
    {
        private readonly IEventAggregator _eventAggregator;

        public SuggestedSkyPromoTextureViewModel(
            ITexturesModel model,
            ResourceInfo resourceInfo,
            IPreviewLoader previewLoader,
            IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter) : 
            base(model, resourceInfo, previewLoader, processingReporter)
        {
            _eventAggregator = eventAggregator;
        }

        protected override void LoadFile()
        {
            Analytics.SendToolAnalytics(AnalyticsEventsEnum.SuggestedSkyClick);
            // This class only publishes the event; any response to it comes from subscribers to
            // ShowMarketplaceShop.
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(new MarketplaceShopEventArgs(Identifier));
        }
    }
}
