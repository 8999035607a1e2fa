using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Asks the crop view to put the crop back as it was; the payload is not read.
    /// </summary>
    public class CropResetEvent : PubSubEvent<bool>
    {
    }
}
