using System.Windows.Input;
using Common.MVVM.DataModels;

namespace Common.UI.DataModels
{
    /// <summary>
    /// A caption over a group of menu entries; it runs nothing.
    /// </summary>
    public class HeaderMenuItem : MenuSelectableItem
    {
        public HeaderMenuItem(string header)
            : base(header, (ICommand)null)
        {
        }
    }
}
