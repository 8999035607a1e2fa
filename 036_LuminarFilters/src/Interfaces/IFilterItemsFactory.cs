using System.Collections.Generic;
using Luminar.Filters.ViewModels;

namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// Builds the items of one filter's panel, and its extra tab if it has one.
    /// </summary>
    public interface IFilterItemsFactory
    {
        List<IFilterItem> GetFilterItems();

        ExtraFilterTabViewModel GetExtraFilterTab();
    }
}
