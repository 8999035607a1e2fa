using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.ExportEvents
{
    /// <summary>
    /// An export, share or save ended, with how it ended.
    /// </summary>
    public class ExportFinished : PubSubEvent<ExportResultEnum>
    {
    }
}
