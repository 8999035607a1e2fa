/*
 * Ties analytics to Prism events. Each registered event, when published, asks the data provider
 * whether sending is allowed; if so, it sends one ApplyFilter analytics event per item the
 * provider returns, using the item's ToString text, or null for a null item.
 */
using Common.Infrastructure.Logics.Special;
using Prism.Events;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// Sends the values its provider holds each time one of the registered events is published,
    /// when the provider has any.
    /// </summary>
    public class AnalyticsEventsAggregator<T>
    {
        private readonly IAnalyticsDataProvider<T> _dataProvider;
        private readonly IEventAggregator _eventAggregator;

        public AnalyticsEventsAggregator(IAnalyticsDataProvider<T> dataProvider, IEventAggregator eventAggregator)
        {
            _dataProvider = dataProvider;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// The true argument makes Prism keep a strong reference to Send, so the subscription keeps
        /// this object alive. Registering the same event twice sends twice per publication.
        /// </summary>
        public void RegisterEvent<TEvent>() where TEvent : PubSubEvent, new() =>
            _eventAggregator.GetEvent<TEvent>().Subscribe(Send, true);

        /// <summary>
        /// The payload is discarded; only the fact that the event fired matters.
        /// </summary>
        public void RegisterEvent<TEvent, TPayload>() where TEvent : PubSubEvent<TPayload>, new() =>
            _eventAggregator.GetEvent<TEvent>().Subscribe(_ => Send(), true);

        private void Send()
        {
            if (!_dataProvider.CanSendRequest())
                return;

            foreach (T data in _dataProvider.GetAllData())
            {
                Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.ApplyFilter, data?.ToString());
            }
        }
    }
}
