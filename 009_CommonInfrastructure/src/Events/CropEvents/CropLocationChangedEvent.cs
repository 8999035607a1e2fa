using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells that the crop frame was moved.
    /// </summary>
    public class CropLocationChangedEvent : PubSubEvent
    {
    }
}
