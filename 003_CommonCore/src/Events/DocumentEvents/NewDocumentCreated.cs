using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A document was opened in the editor and became the current one.
    /// </summary>
    public class NewDocumentCreated : PubSubEvent<IImageDocument>
    {
    }
}
