using Common.Infrastructure.DataModels;
using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Asks the crop view for a new aspect mode.
    /// </summary>
    public class CropModeChangingEvent : PubSubEvent<CropMode>
    {
    }
}
