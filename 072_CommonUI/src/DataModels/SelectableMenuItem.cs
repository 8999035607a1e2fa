using System.Windows.Input;
using Common.MVVM.DataModels;

namespace Common.UI.DataModels
{
    /// <summary>
    /// A menu entry that runs its command when chosen (the menu entry of Common.MVVM under the name
    /// the tool panels use).
    /// </summary>
    public class SelectableMenuItem : MenuSelectableItem
    {
        public SelectableMenuItem(string name, ICommand command)
            : base(name, command)
        {
        }
    }
}
