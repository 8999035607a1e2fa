using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Asks the crop view to turn its frame, so that a landscape ratio becomes the portrait one.
    /// </summary>
    public class CropRotateEvent : PubSubEvent
    {
    }
}
