using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells that the crop on the crop control differs from the crop it was opened with (true), or
    /// matches it again (false).
    /// </summary>
    public class CropModifiedEvent : PubSubEvent<bool>
    {
    }
}
