namespace MiplWrapper
{
    /// <summary>
    /// What a brush stroke does to the mask or the image.
    /// </summary>
    public enum BrushModeEnum
    {
        Add,
        Subtract,
        Draw,
        Erase,
        Remove,
        Restore,
        Darken,
        Lighten,
        Defocus,
        Native
    }
}
