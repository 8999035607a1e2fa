/*
 * Binds the privacy dialog to its view model and gives the view model this window's Close, so it
 * can shut the dialog.
 */
using Luminar.UI.ViewModels.Dialogs;

namespace Luminar.UI.Views.Dialogs
{
    public partial class PrivacyDialogView
    {
        public PrivacyDialogView(PrivacyDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.Close = Close;
        }
    }
}
