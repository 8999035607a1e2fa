using Prism.Events;

namespace Common.Infrastructure.Events.ExportEvents
{
    /// <summary>
    /// Tells that the export dialog was closed without an export.
    /// </summary>
    public class CloseExportDialog : PubSubEvent
    {
    }
}
