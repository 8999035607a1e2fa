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

        /// <summary>
        /// A filter was checked (true) or unchecked (false) in the menu.
        /// </summary>
        event System.Action<KeyValuePair<FilterTypeEnum, string>, bool> FilterSettingsChanged;

        /// <summary>
        /// Checks the items of the given filters, and only those.
        /// </summary>
        void SetFilterSettings(IDictionary<FilterTypeEnum, string> attributesFilter);

        /// <summary>
        /// Unchecks every filter, so all photos show.
        /// </summary>
        void ResetFilters();

        /// <summary>
        /// Whether a filter of the given kind (Rating, Flag, Edit, RawJpgPair) is checked.
        /// </summary>
        bool IsFilterBy(FilterTypeEnum filterKind);

        /// <summary>
        /// Whether the given filter of that kind is checked.
        /// </summary>
        bool IsFilterBySubType(FilterTypeEnum filterKind, FilterTypeEnum subType);
    }
}
