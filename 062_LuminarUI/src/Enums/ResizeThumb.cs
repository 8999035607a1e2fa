using System;

namespace Luminar.UI.Enums
{
    /// <summary>
    /// The edges a resize thumb moves; a corner thumb moves two.
    /// </summary>
    [Flags]
    public enum ResizeThumb
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right
    }
}
