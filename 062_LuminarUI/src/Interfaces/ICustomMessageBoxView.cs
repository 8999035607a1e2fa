using Common.Infrastructure.DataModels.Dialogs;
using Luminar.UI.ViewModels.Dialogs;
using System;
using System.Windows;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// Abstracts the message box window so callers can set owner and placement before showing it.
    /// </summary>
    internal interface ICustomMessageBoxView
    {
        /// <summary>
        /// Gets or sets the <see cref="Window"/> that owns this custom message box.
        /// </summary>
        Window Owner { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates the start position of a <see cref="Window"/> when it is first shown.
        /// </summary>
        WindowStartupLocation WindowStartupLocation { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether a <see cref="Window"/> displays in the Microsoft Windows taskbar.
        /// </summary>
        bool ShowInTaskbar { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the <see cref="Window"/> is displayed above all other windows 
        /// of the application, unless another window of the application is also a topmost window.
        /// </summary>
        bool Topmost { get; set; }

        /// <summary>
        /// Occurs when thw window of this message box was closed.
        /// </summary>
        event EventHandler<CustomMessageBoxClosedEventArgs> MessageBoxClosed;

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="info">Descriptor for the message box. Should hold non-empty value for dialog message.</param>
        void ShowDialog(MessageBoxInfo info);

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="info">Descriptor for the message box. Should hold non-empty value for dialog message.</param>
        void Show(MessageBoxInfo info);
    }
}
