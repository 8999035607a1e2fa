namespace Common.Infrastructure.Helpers
{
    /// <summary>
    /// The tools of earlier versions that the current one keeps.
    /// </summary>
    public interface ILegacyFiltersHelper
    {
    }
}
