using System.Windows.Input;
using Common.MVVM.DataModels;

namespace Common.UI.DataModels
{
    /// <summary>
    /// A line between groups of menu entries; it carries no data and runs nothing.
    /// </summary>
    public class MenuSeparator : MenuSelectableItem
    {
        public MenuSeparator()
            : base(string.Empty, (ICommand)null)
        {
        }
    }
}
