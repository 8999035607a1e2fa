using Common.ImageProcessing.Primitives;
using Cropping.Enums;

namespace Cropping;

/// <summary>
/// Turns a crop frame's ratio into its width and height parts.
/// </summary>
public class CropHelper
{
    /// <summary>
    /// The ratio as width and height, such as 3 by 2 for Ratio_3_2; the custom size for Custom;
    /// an empty size when no ratio holds (Unchecked).
    /// </summary>
    public DoubleSize GetCropRatioSize(CropRatioEnum ratio, double customWidth, double customHeight)
    {
        switch (ratio)
        {
            case CropRatioEnum.Unchecked:
                return new DoubleSize(0, 0);
            case CropRatioEnum.Square:
                return new DoubleSize(1, 1);
            case CropRatioEnum.Custom:
                return new DoubleSize(customWidth, customHeight);
            default:
                var parts = ratio.ToString().Split('_');
                return new DoubleSize(double.Parse(parts[1]), double.Parse(parts[2]));
        }
    }
}
