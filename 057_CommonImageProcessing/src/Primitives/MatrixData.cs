namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A layer's placement transform; a layer may have none, so it is a class that can be null.
/// </summary>
public class MatrixData
{
    /// <summary>
    /// The identity: no move, scale or turn.
    /// </summary>
    public MatrixData()
    {
    }

    /// <summary>
    /// The values in the order of a WPF matrix.
    /// </summary>
    public MatrixData(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
    {
        M11 = m11;
        M12 = m12;
        M21 = m21;
        M22 = m22;
        OffsetX = offsetX;
        OffsetY = offsetY;
    }

    public double M11 { get; set; } = 1;

    public double M12 { get; set; }

    public double M21 { get; set; }

    public double M22 { get; set; } = 1;

    public double OffsetX { get; set; }

    public double OffsetY { get; set; }
}
