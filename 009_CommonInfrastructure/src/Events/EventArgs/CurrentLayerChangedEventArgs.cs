using Common.Infrastructure.ImageProcessing.Layers;

namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// The layer that was current and the one that is now; whether the open tool is to follow the
    /// change (it does unless told otherwise, as when the layers are made again).
    /// </summary>
    public class CurrentLayerChangedEventArgs
    {
        public ILayerModel PreviousLayer { get; set; }

        public ILayerModel CurrentLayer { get; set; }

        public bool IsNeedToolManipulation { get; set; } = true;
    }
}
