using Common.Core.Interfaces.Filters;

namespace Common.Core.Models
{
    /// <summary>
    /// Makes the group of tools a preset or a state holds, as objects of TGroup.
    /// </summary>
    public class FiltersGroupFactory<TGroup> : IFiltersGroupFactory
    {
    }
}
