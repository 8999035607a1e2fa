using System.Collections.Generic;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Filters
{
    /// <summary>
    /// The tools each group of the right panel shows, in their order.
    /// </summary>
    public interface IFiltersIdentifiersProvider
    {
        List<FilterType> GetFilterIdentifiers(FilterGroupType groupType);
    }
}
