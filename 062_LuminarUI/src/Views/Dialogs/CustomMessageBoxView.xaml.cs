/*
 * Each window owns one view model. Show or ShowDialog loads the MessageBoxInfo into it before
 * displaying. The view model's CloseRequest stores the chosen result and closes the window. The
 * Closed handler then reports the stored result and checkbox state through MessageBoxClosed.
 */
using System;
using System.Windows;
using Common.Infrastructure.DataModels.Dialogs;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.Dialogs;

namespace Luminar.UI.Views.Dialogs
{
    /// <summary>
    /// The message box window over a CustomMessageBoxViewModel; it closes when a button asks, and
    /// closing it otherwise answers Cancel.
    /// </summary>
    internal partial class CustomMessageBoxView : Window, ICustomMessageBoxView
    {
        private readonly CustomMessageBoxViewModel _viewModel = new CustomMessageBoxViewModel();
        /// <summary>
        /// Stays Cancel unless a button's CloseRequest replaces it before the window closes.
        /// </summary>
        private MessageBoxResult _result = MessageBoxResult.Cancel;

        public CustomMessageBoxView()
        {
            InitializeComponent();
            DataContext = _viewModel;
            _viewModel.CloseRequest += (sender, result) =>
            {
                _result = result;
                Close();
            };
            // Raised from Closed rather than from CloseRequest, so every way of closing reports
            // exactly once.
            Closed += (sender, args) => MessageBoxClosed?.Invoke(this,
                new CustomMessageBoxClosedEventArgs { DialogResult = _result, IsCheckboxChecked = _viewModel.IsCheckboxChecked });
        }

        public event EventHandler<CustomMessageBoxClosedEventArgs> MessageBoxClosed;

        public void ShowDialog(MessageBoxInfo info)
        {
            _viewModel.Show(info);
            // The parameterless call reaches Window.ShowDialog, not this overload.
            ShowDialog();
        }

        public void Show(MessageBoxInfo info)
        {
            _viewModel.Show(info);
            Show();
        }
    }
}
