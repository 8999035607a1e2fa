using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The current document was renamed or loaded into the editor.
    /// </summary>
    public class DocumentContentChangedEvent : PubSubEvent
    {
    }
}
