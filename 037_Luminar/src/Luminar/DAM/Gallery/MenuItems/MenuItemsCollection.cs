/*
 * Abstract read-only menu list: subclasses fill the protected Items list, and consumers only
 * enumerate it and read Count. A single separator instance, created once in the static
 * constructor, is shared by every collection.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Infrastructure.MenuItems;
using Common.MVVM;
using Common.MVVM.DataModels;

namespace Luminar.DAM.Gallery.MenuItems
{
	public abstract class MenuItemsCollection : ObservableItem, IReadOnlyCollection<ICommonMenuItem>
	{
		protected List<ICommonMenuItem> Items { get; }

		/// <summary>
		/// The same separator object can appear in several menus at once, and more than once in one
		/// menu.
		/// </summary>
		public static ICommonMenuItem MenuItemsSeparator { get; private set; }

		public int Count => Items.Count;

		static MenuItemsCollection()
		{
			MenuItemsSeparator = new MenuSeparator();
		}

		protected MenuItemsCollection()
		{
			Items = new List<ICommonMenuItem>();
		}

		public IEnumerator<ICommonMenuItem> GetEnumerator() => Items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
