using System;
using System.Windows.Input;
using Prism.Commands;

namespace Common.UI.DataModels
{
    /// <summary>
    /// A menu entry that carries data of a known type; its actions are given the entry itself
    /// when it is chosen, and when the pointer comes over it and leaves it.
    /// </summary>
    public class SelectableMenuItem<T> : SelectableMenuItem
    {
        public SelectableMenuItem(T itemData, string name, Action<SelectableMenuItem<T>> action,
            Action<SelectableMenuItem<T>> mouseEnterAction = null, Action<SelectableMenuItem<T>> mouseLeaveAction = null)
            : base(itemData, name, (ICommand)null)
        {
            Command = new DelegateCommand(() => action?.Invoke(this));
            MouseEnterCommand = new DelegateCommand(() => mouseEnterAction?.Invoke(this));
            MouseLeaveCommand = new DelegateCommand(() => mouseLeaveAction?.Invoke(this));
        }

        public new T ItemData => (T)base.ItemData;

        public ICommand MouseLeaveCommand { get; }
    }
}
