using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells whether the crop view shows the golden ratio guides.
    /// </summary>
    public class CropIsGoldenRatioChangedEvent : PubSubEvent<bool>
    {
    }
}
