using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells the crop width in image pixels that the crop view now holds.
    /// </summary>
    public class CropWidthChangedEvent : PubSubEvent<int>
    {
    }
}
