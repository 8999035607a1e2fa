using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Asks the crop view for a crop height in image pixels.
    /// </summary>
    public class CropHeightChangingEvent : PubSubEvent<int>
    {
    }
}
