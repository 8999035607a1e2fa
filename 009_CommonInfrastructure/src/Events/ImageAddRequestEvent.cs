using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// Asks for the image at the given path to be added.
    /// </summary>
    public class ImageAddRequestEvent : PubSubEvent<string>
    {
    }
}
