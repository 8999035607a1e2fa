using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Asks the crop view to show or hide the golden ratio guides.
    /// </summary>
    public class CropIsGoldenRatioChangingEvent : PubSubEvent<bool>
    {
    }
}
