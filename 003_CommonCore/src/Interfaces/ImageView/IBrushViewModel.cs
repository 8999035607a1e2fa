namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The part of an image view that turns pointer and touch input into strokes.
    /// </summary>
    public interface IBrushViewModel
    {
    }
}
