using System;
using Common.ImageProcessing.Primitives;
using Cropping.Enums;

namespace Cropping;

/// <summary>
/// Turns a crop frame's ratio into its width and height parts, and lays a turned frame on its
/// image.
/// </summary>
public class CropHelper
{
    private const double GoldenRatio = 1.618;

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
            case CropRatioEnum.Original:
                // The image's own ratio, which the control takes from the image.
                return new DoubleSize(0, 0);
            case CropRatioEnum.Sq135Rect:
                return new DoubleSize(4, 3);
            case CropRatioEnum.Film35Rect:
                return new DoubleSize(3, 4);
            case CropRatioEnum.Φ23Rect:
                return new DoubleSize(1, GoldenRatio);
            case CropRatioEnum.Φ32Rect:
            case CropRatioEnum.Φ16Rect:
                return new DoubleSize(GoldenRatio, 1);
            case CropRatioEnum.hRect_103: return new DoubleSize(10, 3);
            case CropRatioEnum.hRect_219: return new DoubleSize(21, 9);
            case CropRatioEnum.hRect_169: return new DoubleSize(16, 9);
            case CropRatioEnum.hRect_1610: return new DoubleSize(16, 10);
            case CropRatioEnum.hRect_32: return new DoubleSize(3, 2);
            case CropRatioEnum.hRect_75: return new DoubleSize(7, 5);
            case CropRatioEnum.hRect_54: return new DoubleSize(5, 4);
            case CropRatioEnum.hRect_85: return new DoubleSize(8, 5);
            case CropRatioEnum.hRect_129: return new DoubleSize(12, 9);
            // Each portrait ratio is its landscape twin turned.
            case CropRatioEnum.vRect_129: return new DoubleSize(9, 12);
            case CropRatioEnum.vRect_58: return new DoubleSize(5, 8);
            case CropRatioEnum.vRect_45: return new DoubleSize(4, 5);
            case CropRatioEnum.vRect_75: return new DoubleSize(5, 7);
            case CropRatioEnum.vRect_32: return new DoubleSize(2, 3);
            case CropRatioEnum.vRect_610: return new DoubleSize(10, 16);
            case CropRatioEnum.vRect_916: return new DoubleSize(9, 16);
            case CropRatioEnum.vRect_219: return new DoubleSize(9, 21);
            default:
                var parts = ratio.ToString().Split('_');
                return new DoubleSize(double.Parse(parts[1]), double.Parse(parts[2]));
        }
    }

    /// <summary>
    /// The size of the upright box that holds a frame of the given size turned by the angle, in
    /// degrees.
    /// </summary>
    public DoubleSize GetRotatedBounds(DoubleSize size, double angle)
    {
        var radians = angle * Math.PI / 180;
        var cos = Math.Abs(Math.Cos(radians));
        var sin = Math.Abs(Math.Sin(radians));
        return new DoubleSize(size.Width * cos + size.Height * sin, size.Width * sin + size.Height * cos);
    }

    /// <summary>
    /// Whether a frame of the given size and centre, turned by the angle, lies wholly on the image.
    /// </summary>
    public bool IsCropInside(DoubleSize image, DoubleSize crop, double centerX, double centerY, double angle)
    {
        const double tolerance = 1e-6;
        var bounds = GetRotatedBounds(crop, angle);
        return centerX - bounds.Width / 2 >= -tolerance && centerX + bounds.Width / 2 <= image.Width + tolerance
            && centerY - bounds.Height / 2 >= -tolerance && centerY + bounds.Height / 2 <= image.Height + tolerance;
    }

    /// <summary>
    /// Lays a frame, turned by the angle, on the image: it keeps its size where that fits, else it
    /// is scaled down, ratio kept, to the largest that fits; then its centre moves as little as
    /// needed to bring it wholly onto the image.
    /// </summary>
    public (DoubleSize Size, double CenterX, double CenterY) FitCrop(DoubleSize image, DoubleSize crop, double centerX, double centerY, double angle)
    {
        var bounds = GetRotatedBounds(crop, angle);
        var scale = Math.Min(1, Math.Min(image.Width / bounds.Width, image.Height / bounds.Height));
        var halfWidth = bounds.Width * scale / 2;
        var halfHeight = bounds.Height * scale / 2;
        return (new DoubleSize(crop.Width * scale, crop.Height * scale),
            Math.Max(halfWidth, Math.Min(image.Width - halfWidth, centerX)),
            Math.Max(halfHeight, Math.Min(image.Height - halfHeight, centerY)));
    }
}
