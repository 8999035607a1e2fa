using Common.Infrastructure.Interfaces;
using Common.MVVM;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// Adds nothing to BaseFilterItem, so it exists only as a distinct item type among the filter
    /// items.
    /// </summary>
    public class FilterSeparatorViewModel : BaseFilterItem
    {
    }
}
