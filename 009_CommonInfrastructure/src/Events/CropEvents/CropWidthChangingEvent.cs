using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Asks the crop view for a crop width in image pixels.
    /// </summary>
    public class CropWidthChangingEvent : PubSubEvent<int>
    {
    }
}
