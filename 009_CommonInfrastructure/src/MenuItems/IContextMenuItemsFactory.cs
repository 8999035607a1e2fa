/*
 * Supplies the list of entries a context menu shows.
 */
using System.Collections.Generic;

namespace Common.Infrastructure.MenuItems
{
    public interface IContextMenuItemsFactory
    {
        List<ICommonMenuItem> GetContextMenuItems();
    }
}
