using Common.Infrastructure.Logics.Special;
using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the referral programme to be shown; the payload says where the user opened it from.
    /// </summary>
    public class ShowReferralProgram : PubSubEvent<UtmEventsEnum>
    {
    }
}
