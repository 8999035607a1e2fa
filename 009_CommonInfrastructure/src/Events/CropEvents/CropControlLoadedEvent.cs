using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells that the crop control has its image (true) or was left (false).
    /// </summary>
    public class CropControlLoadedEvent : PubSubEvent<bool>
    {
    }
}
