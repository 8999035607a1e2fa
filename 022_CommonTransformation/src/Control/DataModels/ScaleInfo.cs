/*
 * Immutable scale factors plus the point to scale about; the two-argument constructor puts that
 * point at the origin.
 */
namespace Common.Transformation.Control.DataModels;

public readonly struct ScaleInfo
{
    public double ScaleX { get; }
    public double ScaleY { get; }
    public double CenterX { get; }
    public double CanterY { get; }

    public ScaleInfo(double scaleX, double scaleY) : this(scaleX, scaleY, 0, 0)
    {
    }

    public ScaleInfo(double scaleX, double scaleY, double centerX, double canterY)
    {
        ScaleX = scaleX;
        ScaleY = scaleY;
        CenterX = centerX;
        CanterY = canterY;
    }
}
