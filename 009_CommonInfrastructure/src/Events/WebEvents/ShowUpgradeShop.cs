using Common.Infrastructure.Logics.Special;
using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the upgrade shop to be shown; the payload says where the user opened it from.
    /// </summary>
    public class ShowUpgradeShop : PubSubEvent<UtmEventsEnum>
    {
        /// <summary>
        /// The shop opened from no place that is tracked.
        /// </summary>
        public void Publish() => Publish(UtmEventsEnum.None);
    }
}
