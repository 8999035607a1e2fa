using Common.Infrastructure.DataModels;
using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells that the crop view took an aspect mode.
    /// </summary>
    public class CropModeChangedEvent : PubSubEvent<CropMode>
    {
    }
}
