namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// Where a signature sits on the image, row by row from the top. The middle names are the
    /// same places as the short ones the export dialog uses.
    /// </summary>
    public enum SignatureAlignments
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
        TopCenter = Top,
        MiddleLeft = Left,
        MiddleCenter = Center,
        MiddleRight = Right,
        BottomCenter = Bottom
    }
}
