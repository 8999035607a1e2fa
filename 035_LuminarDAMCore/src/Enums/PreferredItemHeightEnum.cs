namespace Luminar.DAM.Core.Enums
{
    /// <summary>
    /// The height of the gallery's items, from smallest to largest.
    /// </summary>
    public enum PreferredItemHeightEnum
    {
        Small,
        Medium,
        Large,
        Largest
    }
}
