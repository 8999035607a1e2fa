namespace Common.UI.Comparers
{
    /// <summary>
    /// Compares points on the screen.
    /// </summary>
    public class PointComparer : IPointComparer
    {
    }
}
