using Common.ImageProcessing.Primitives;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

/// <summary>
/// What the crop step hands to the final preview: the crop in the preview's size, and the preview's
/// size and region.
/// </summary>
public class PanoramaAdjustment
{
    public CropAdjustment CropAdjustment { get; set; }

    public IntRect Rect { get; set; }

    public IntSize Size { get; set; }
}
