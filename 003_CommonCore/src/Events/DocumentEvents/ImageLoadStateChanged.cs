using Common.Core.DataModels;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The document's image loaded further, or failed to load.
    /// </summary>
    public class ImageLoadStateChanged : PubSubEvent<ImageLoadState>
    {
    }
}
