using Prism.Events;

namespace Common.Infrastructure.Events.ExportEvents
{
    /// <summary>
    /// Asks for the export dialog to be opened.
    /// </summary>
    public class OpenExportDialog : PubSubEvent
    {
    }
}
