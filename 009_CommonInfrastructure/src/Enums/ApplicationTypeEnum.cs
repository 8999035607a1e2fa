namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The edition of a product: the full program, the standard one, the image editor, or the
    /// older product's own kind.
    /// </summary>
    public enum ApplicationTypeEnum
    {
        Unknown,
        Full,
        Standard,
        ImageEditor,
        Luminar,
    }
}
