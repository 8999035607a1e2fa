/*
 * Supplies the default sort menu's sort types, which the base class turns into its sort type
 * group: every SortTypeEnum value except Relevance and None.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Sorting
{
    public class DefaultSortSettingsMenuItems : SortSettingsMenuItems
    {
        protected override IEnumerable<SortTypeEnum> GetSortTypes()
        {
            // Relevance and None are excluded from the default sort menu.
            return EnumHelper<SortTypeEnum>.GetValues().Where( type=> type!= SortTypeEnum.Relevance && type!= SortTypeEnum.None);
        }
    }
}
