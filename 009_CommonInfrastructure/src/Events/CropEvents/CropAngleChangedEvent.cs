using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells the image angle that the crop view now holds.
    /// </summary>
    public class CropAngleChangedEvent : PubSubEvent<double>
    {
    }
}
