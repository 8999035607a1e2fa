/*
 * Selection rule for the multi-select filter menu. A click toggles the item, and checking any
 * filter other than all photos unchecks all photos. The header status then reflects the selected
 * set.
 */
using Common.Infrastructure.Extensions;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
	public class MultiFilterMenuItemsCollection : FilterMenuItemsCollection
	{
		public MultiFilterMenuItemsCollection(FilterMenuItemsCreator itemsCreatoranalyticsHelper)
			: base(itemsCreatoranalyticsHelper)
		{
		}

		protected override void SetFilterSettings(ICommonMenuItem menuItem)
		{
			menuItem.IsChecked = !menuItem.IsChecked;

			if (AllPhotosMenuItem != menuItem && menuItem.IsChecked)
			{
				AllPhotosMenuItem.IsChecked = false;
			}

			var selectedItems = GetSelectedItems();

			// Falls back to the display-all filter. For example, unchecking the only checked
			// filter leaves no selection, so the menu does not end up empty.
			if (IsAllPhotosItemSelected || !selectedItems.HasItems())
			{
				CheckFilterTypeItem(FilterTypeEnum.DisplayAllFilter);
			}

			SetHeaderStatus(selectedItems);
		}
	}
}
