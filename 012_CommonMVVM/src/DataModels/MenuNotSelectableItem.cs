using System.Windows.Input;

namespace Common.MVVM.DataModels
{
    /// <summary>
    /// A menu entry that is shown but cannot be chosen, such as a heading whose sub-entries do not
    /// apply to the current layer.
    /// </summary>
    public class MenuNotSelectableItem : MenuSelectableItem
    {
        public MenuNotSelectableItem(object itemData, string name, ICommand command)
            : base(itemData, name, command)
        {
        }

        public MenuNotSelectableItem(string name, ICommand command)
            : base(name, command)
        {
        }
    }
}
