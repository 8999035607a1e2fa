using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A layer's preview image was rendered again; carries its ID.
    /// </summary>
    public class LayerPreviewImageChanged : PubSubEvent<uint>
    {
    }
}
