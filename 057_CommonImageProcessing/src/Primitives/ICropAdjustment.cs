/*
 * Settable crop geometry with flip flags, equatable to other ICropAdjustment values. IsDefault
 * tests the crop on its own, and IsCropAdjustmentChanged tests it against an original size. Every
 * property has a setter, so a holder can change a shared instance; Copy gives another instance to
 * work on.
 */
using System;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Group of params that characterized crop operation.
/// </summary>
public interface ICropAdjustment : IEquatable<ICropAdjustment>
{
    public IntSize CropSize { get; set; }

    public IntPoint CropCenter { get; set; }

    public IntPoint CropLocation { get; set; }

    public double CropAngle { get; set; }

    public DoubleSize CropRatio { get; set; }

    public bool FlipH { get; set; }

    public bool FlipV { get; set; }

    public ICropAdjustment Copy();

    public bool IsCropAdjustmentChanged(IntSize originalSize);

    public bool IsDefault();
}
