using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A document was opened and is now the current one; null when none is open.
    /// </summary>
    public class NewDocumentCreated : PubSubEvent<IImageDocument>
    {
    }
}
