using Prism.Events;

namespace Common.Infrastructure.Events.ShareEvents
{
    /// <summary>
    /// Asks for the current image to be sent by e-mail; true starts it.
    /// </summary>
    public class ShareByEmail : PubSubEvent<bool>
    {
    }
}
