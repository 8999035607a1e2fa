using System;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Crop box, straighten angle, aspect ratio and flips in full-image pixel space. An empty
/// CropSize means the whole image.
/// </summary>
public class CropAdjustment : ICropAdjustment
{
    public CropAdjustment()
    {
    }

    /// <summary>
    /// A crop that keeps the whole image of the given size.
    /// </summary>
    public CropAdjustment(int width, int height)
    {
        CropSize = new IntSize(width, height);
        CropCenter = new IntPoint(width / 2, height / 2);
    }

    public IntSize CropSize { get; set; }

    public IntPoint CropCenter { get; set; }

    public IntPoint CropLocation { get; set; }

    public double CropAngle { get; set; }

    public DoubleSize CropRatio { get; set; }

    public bool FlipH { get; set; }

    public bool FlipV { get; set; }

    public ICropAdjustment Copy() => (ICropAdjustment)MemberwiseClone();

    /// <summary>
    /// True when the crop cuts, moves, turns or flips the image of the given size; the aspect
    /// ratio alone changes nothing.
    /// </summary>
    public bool IsCropAdjustmentChanged(IntSize originalSize)
    {
        return (CropSize != default && CropSize != originalSize) || CropLocation != default || CropAngle != 0 || FlipH || FlipV;
    }

    public bool IsDefault() => Equals(new CropAdjustment());

    public bool Equals(ICropAdjustment other)
    {
        return other != null && CropSize == other.CropSize && CropCenter == other.CropCenter && CropLocation == other.CropLocation
               && CropAngle.Equals(other.CropAngle) && CropRatio == other.CropRatio && FlipH == other.FlipH && FlipV == other.FlipV;
    }
}
