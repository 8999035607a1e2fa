using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A preset was saved from a document.
    /// </summary>
    public class PresetAdded : PubSubEvent<PresetAddedParamters>
    {
    }
}
