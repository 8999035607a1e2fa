using MiplWrapper;
using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// The way the current image layer's picture is placed on the canvas changed.
    /// </summary>
    public class ImageMappingModeChanged : PubSubEvent<ImageMappingModes>
    {
    }
}
