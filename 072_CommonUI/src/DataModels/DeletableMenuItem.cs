using System;
using Common.Infrastructure.MenuItems;

namespace Common.UI.DataModels
{
    /// <summary>
    /// A menu entry the user can delete (a custom file); its DeleteCommand removes it.
    /// </summary>
    public class DeletableMenuItem : SelectableMenuItem
    {
        public DeletableMenuItem(object itemData, string name, Action<ICommonMenuItem> action, Action<ICommonMenuItem> mouseEnterAction)
            : base(itemData, name, action, mouseEnterAction)
        {
            CanDelete = true;
        }
    }
}
