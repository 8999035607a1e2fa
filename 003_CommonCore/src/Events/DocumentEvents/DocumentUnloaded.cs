using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The current document left the editor.
    /// </summary>
    public class DocumentUnloaded : PubSubEvent
    {
    }
}
