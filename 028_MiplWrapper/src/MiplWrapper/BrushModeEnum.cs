namespace MiplWrapper
{
    /// <summary>
    /// What a brush stroke does to the mask or the image. No file of the editor core names a mode.
    /// </summary>
    public enum BrushModeEnum
    {
    }
}
