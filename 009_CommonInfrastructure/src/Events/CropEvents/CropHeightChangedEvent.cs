using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells the crop height in image pixels that the crop view now holds.
    /// </summary>
    public class CropHeightChangedEvent : PubSubEvent<int>
    {
    }
}
