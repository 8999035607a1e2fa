using System.Collections.Generic;
using Luminar.Filters.Interfaces;

namespace Luminar.Filters.DataModels.PanelItems
{
    /// <summary>
    /// A group with its tools, which can make the tools' views.
    /// </summary>
    public interface IExtendedGroupInfo : IGroupInfo
    {
        List<IItemInfo> Items { get; }

        /// <summary>
        /// True for a group whose tools the user may reorder (the favourites).
        /// </summary>
        bool IsReordable { get; }

        IEnumerable<IFilterView> GenerateViews();
    }
}
