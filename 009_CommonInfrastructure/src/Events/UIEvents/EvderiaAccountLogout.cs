using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// The user signed out of the account.
    /// </summary>
    public class EvderiaAccountLogout : PubSubEvent
    {
    }
}
