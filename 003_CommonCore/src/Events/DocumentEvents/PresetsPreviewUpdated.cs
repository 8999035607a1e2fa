using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The look previews are to be rendered again.
    /// </summary>
    public class PresetsPreviewUpdated : PubSubEvent
    {
    }
}
