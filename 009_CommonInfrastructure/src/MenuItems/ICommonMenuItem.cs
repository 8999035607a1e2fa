using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.MenuItems
{
    /// <summary>
    /// Menu entry that may hold nested children, forming a tree.
    /// </summary>
    public interface ICommonMenuItem : IDisposable
    {
        bool CanDelete { get; set; }
        /// <summary>
        /// Child entries of this item, making the menu a tree.
        /// </summary>
        List<ICommonMenuItem> Children { get; set; }
        ICommand Command { get; set; }
        ICommand DeleteCommand { get; set; }
        /// <summary>
        /// Read-only, so it is computed rather than assigned.
        /// </summary>
        bool HasInputGestureText { get; }
        /// <summary>
        /// Read-only, so it is computed by the implementation.
        /// </summary>
        bool HasSubItems { get; }
        double ImageHeight { get; set; }
        BitmapImage Image { get; set; }
        FrameworkElement ImageControl { get; }
        string InputGestureText { get; set; }
        bool IsChecked { get; set; }
        object ItemData { get; set; }
        /// <summary>
        /// Returns a bool for the given data, unlike Uncheck, which returns nothing.
        /// </summary>
        bool UpdateIsChecked(object data);
        void Uncheck();
        ICommand MouseEnterCommand { get; set; }
        string Name { get; set; }
        double ImageWidth { get; set; }
        /// <summary>
        /// The group a list shows the entry under; entries of no group have none.
        /// </summary>
        string GroupName => null;

        /// <summary>
        /// The item's command asks again whether it can run.
        /// </summary>
        void RaiseCanExecuteChanged() => (Command as Prism.Commands.DelegateCommandBase)?.RaiseCanExecuteChanged();
    }
}
