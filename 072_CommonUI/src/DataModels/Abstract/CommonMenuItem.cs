using System.Windows.Input;
using Common.MVVM.DataModels;

namespace Common.UI.DataModels.Abstract
{
    /// <summary>
    /// Base of a menu entry that carries its own data (a paper size, a profile) beside its caption;
    /// it runs no command of its own.
    /// </summary>
    public abstract class CommonMenuItem : MenuSelectableItem
    {
        protected CommonMenuItem(string name)
            : base(name, (ICommand)null)
        {
        }

        protected CommonMenuItem(object group, string name)
            : this(name)
        {
            GroupName = group?.ToString();
        }
    }
}
