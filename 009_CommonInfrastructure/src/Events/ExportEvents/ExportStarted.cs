using Prism.Events;

namespace Common.Infrastructure.Events.ExportEvents
{
    /// <summary>
    /// Tells that an export of images has started.
    /// </summary>
    public class ExportStarted : PubSubEvent
    {
    }
}
