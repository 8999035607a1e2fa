using Luminar.DAM.Core.EventArgs;
using Prism.Events;

namespace Luminar.DAM.Core.DAMEvents
{
    /// <summary>
    /// Images went into the trash or came back from it.
    /// </summary>
    public class ImagesTrashedChanged : PubSubEvent<ImagesTrashedArgs>
    {
    }
}
