using System.Collections.Generic;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
    /// <summary>
    /// Filter menu items, read-only for callers.
    /// </summary>
    public interface IFilterMenuItemsCollection : IReadOnlyCollection<ICommonMenuItem>
    {
        /// <summary>
        /// Checks the menu item of the given filter type.
        /// </summary>
        void CheckFilter(FilterTypeEnum filterType);

        event System.Action<FilterTypeEnum> FilterSettingsChanged;
    }
}
