using System;
using System.Windows.Input;
using Common.MVVM.DataModels;
using Prism.Commands;

namespace Common.UI.DataModels
{
    /// <summary>
    /// A menu entry that runs its action when chosen but does not stay as the menu's choice (an
    /// entry that opens something, like "Show Custom...").
    /// </summary>
    public class NotSelectableMenuItem : MenuSelectableItem
    {
        public NotSelectableMenuItem(string name, Action action)
            : base(name, new DelegateCommand(() => action?.Invoke()))
        {
        }

        public NotSelectableMenuItem(object group, string name, ICommand command)
            : base(name, command)
        {
            GroupName = group?.ToString();
        }
    }
}
