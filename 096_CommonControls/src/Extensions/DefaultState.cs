namespace Common.Controls.Extensions
{
    /// <summary>
    /// The visual states of a drop area: at rest, or with a drag over it.
    /// </summary>
    public enum DefaultState
    {
        Normal,
        DragOver
    }
}
