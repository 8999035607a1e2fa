namespace Luminar.Filters.Models
{
    /// <summary>
    /// Kept for the quick compare of the develop panel, beside FilterValuesSaver.
    /// </summary>
    public class QuickCompareValueSaver
    {
    }
}
