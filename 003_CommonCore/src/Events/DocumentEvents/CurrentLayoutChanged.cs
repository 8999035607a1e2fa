using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// Another layout (layer or filter) of the current document became the one that masks act on.
    /// </summary>
    public class CurrentLayoutChanged : PubSubEvent<ILayout>
    {
    }
}
