namespace Luminar.Filters.Dto.Data
{
    /// <summary>
    /// The tabs of the neon glow tool, by their index.
    /// </summary>
    public enum NeonTabEnum
    {
        Strength,
        Color,
        Adjustments
    }
}
