using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;

namespace Common.Core.Models.History
{
    /// <summary>
    /// Rebuilds the previews of the masks a restored step changed and, when its orientation changed, every layer and mask preview.
    /// </summary>
    public class HistoryStepLayoutMaskUpdater : ILayoutMaskUpdater
    {
        public void UpdateMaskAndLayersPreview(IImageDocument document, ILayersManager layersManager, FlipRotateImageManager flipRotateImageManager,
            List<uint> layoutIds, bool orientationChanged)
        {
            foreach (var layoutId in layoutIds?.Distinct() ?? Enumerable.Empty<uint>())
            {
                layersManager.LayoutMaskUpdateOnlyPreview(document, layoutId);
            }

            if (orientationChanged)
            {
                layersManager.UpdateLayersPreviewAfterFlipRotate(document, flipRotateImageManager.FlipRotateInfo);
                layersManager.UpdateMasksPreviewAfterFlipRotate(document, flipRotateImageManager.FlipRotateInfo);
            }
        }
    }
}
