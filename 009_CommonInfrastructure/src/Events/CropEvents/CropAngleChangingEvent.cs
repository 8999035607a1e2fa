using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Asks the crop view to turn the image to the given angle.
    /// </summary>
    public class CropAngleChangingEvent : PubSubEvent<double>
    {
    }
}
