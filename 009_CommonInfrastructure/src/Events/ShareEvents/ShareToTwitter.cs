using Prism.Events;

namespace Common.Infrastructure.Events.ShareEvents
{
    /// <summary>
    /// Asks for the current image to be shared on Twitter; true shows the share dialog.
    /// </summary>
    public class ShareToTwitter : PubSubEvent<bool>
    {
    }
}
