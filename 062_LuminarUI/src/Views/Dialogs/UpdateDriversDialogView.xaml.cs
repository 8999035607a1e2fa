/*
 * Window for the update-drivers prompt that closes itself when its view model raises CloseRequest.
 */
using System.Windows;
using Luminar.UI.ViewModels.Dialogs;

namespace Luminar.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for UpdateDriversDialogView.xaml
    /// </summary>
    public partial class UpdateDriversDialogView : Window
    {
        public UpdateDriversDialogView(UpdateDriversViewModel viewModel)
        {
            InitializeComponent();
            // The view model drives closing through this event rather than the view deciding on
            // its own.
            viewModel.CloseRequest += OnCloseRequest;
            DataContext = viewModel;
        }

        private void OnCloseRequest()
        {
            Close();
        }
    }
}
