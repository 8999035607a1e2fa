using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Shows the extensions shop; true opens it on the membership.
    /// </summary>
    public class ShowExtensionsShop : PubSubEvent<bool>
    {
    }
}
