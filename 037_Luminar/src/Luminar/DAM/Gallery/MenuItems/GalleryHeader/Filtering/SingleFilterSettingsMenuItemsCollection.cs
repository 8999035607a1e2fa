/*
 * Selection rule for the single-select filter menu: it unchecks every entry in Items, checks the
 * clicked one, and shows just that item in the header.
 */
using Common.Infrastructure.Extensions;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Infrastructure.Enums;
using Unity;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
	public class SingleFilterSettingsMenuItemsCollection : FilterMenuItemsCollection
	{
		[InjectionConstructor]
		public SingleFilterSettingsMenuItemsCollection(FilterMenuItemsCreator itemsCreator)
			: base(itemsCreator)
		{
        }
		protected override void SetFilterSettings(ICommonMenuItem menuItem)
		{
			// There is no toggle, so clicking the already-checked item leaves it checked.
			Items.ForEach(x => x.Uncheck());

			menuItem.IsChecked = true;

			SetHeaderStatus(menuItem.ToSingleItemList());
		}
	}
}
