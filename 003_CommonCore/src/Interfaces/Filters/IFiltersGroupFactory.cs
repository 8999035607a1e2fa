namespace Common.Core.Interfaces.Filters
{
    /// <summary>
    /// Makes the group of tools a preset or a state holds.
    /// </summary>
    public interface IFiltersGroupFactory
    {
    }
}
