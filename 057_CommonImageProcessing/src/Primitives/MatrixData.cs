namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A layer's placement transform; a layer may have none, so it is a class that can be null.
/// </summary>
public class MatrixData
{
    public double M11 { get; set; } = 1;

    public double M12 { get; set; }

    public double M21 { get; set; }

    public double M22 { get; set; } = 1;

    public double OffsetX { get; set; }

    public double OffsetY { get; set; }
}
