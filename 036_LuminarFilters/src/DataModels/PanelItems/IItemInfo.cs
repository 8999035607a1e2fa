using Common.Infrastructure.Enums;
using Luminar.Filters.Interfaces;

namespace Luminar.Filters.DataModels.PanelItems
{
    /// <summary>
    /// One tool of a group in the tools panel's layout.
    /// </summary>
    public interface IItemInfo
    {
        FilterType Identifier { get; }

        /// <summary>
        /// The group the tool's view belongs to.
        /// </summary>
        string GroupIdentifier { get; set; }

        /// <summary>
        /// The tool's view; null when it cannot be made. A copy is the one shown among the
        /// favourites.
        /// </summary>
        IFilterView CreateView(bool isCopy = false);
    }
}
