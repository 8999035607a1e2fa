using System.Collections;
using System.Collections.Generic;
using Common.Infrastructure.MenuItems;

namespace Common.MVVM.DataModels.Abstract
{
    /// <summary>
    /// A menu's entries, in the order they are shown; the menu binds to the collection itself.
    /// </summary>
    public abstract class MenuItemsCollection : ObservableItem, IEnumerable<ICommonMenuItem>
    {
        /// <summary>
        /// A new separator each time, so one menu can hold several.
        /// </summary>
        public static ICommonMenuItem MenuItemsSeparator => new MenuSeparator();

        protected List<ICommonMenuItem> Items { get; } = new List<ICommonMenuItem>();

        public IEnumerator<ICommonMenuItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
