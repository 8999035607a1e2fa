using System.Collections.Generic;
using Common.Core.Managers;

namespace Common.Core.Interfaces.History
{
    /// <summary>
    /// Rebuilds the mask and layer previews after a history step was restored.
    /// </summary>
    public interface ILayoutMaskUpdater
    {
        void UpdateMaskAndLayersPreview(IImageDocument document, ILayersManager layersManager, FlipRotateImageManager flipRotateImageManager,
            List<uint> layoutIds, bool orientationChanged);
    }
}
