using System;
using System.Windows;
using Luminar.UI.ViewModels.Dialogs;

namespace Luminar.UI.Views.Dialogs
{
    /// <summary>
    /// The rating prompt's window: it closes when its view model asks, and tells with which result.
    /// </summary>
    public partial class PreRatingDialogView : Window
    {
        public event EventHandler<MessageBoxResult> MessageBoxClosed;

        public PreRatingDialogView(PreRatingDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.CloseRequest += OnCloseRequest;
        }

        private void OnCloseRequest(object sender, MessageBoxResult result)
        {
            ((PreRatingDialogViewModel)sender).CloseRequest -= OnCloseRequest;
            MessageBoxClosed?.Invoke(this, result);
            Close();
        }
    }
}
