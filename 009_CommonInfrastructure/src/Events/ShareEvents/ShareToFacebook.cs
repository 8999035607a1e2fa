using Prism.Events;

namespace Common.Infrastructure.Events.ShareEvents
{
    /// <summary>
    /// Asks for the current image to be shared on Facebook; true shows the share dialog.
    /// </summary>
    public class ShareToFacebook : PubSubEvent<bool>
    {
    }
}
