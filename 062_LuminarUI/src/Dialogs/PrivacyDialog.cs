/*
 * Builds the privacy view model from the online URLs and shows its window modally. Once the window
 * closes, it returns the result the view model holds. The call blocks until then.
 */
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Structures.Dialog;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.Views.Dialogs;

namespace Luminar.UI.Dialogs
{
    public class PrivacyDialog : IPrivacyDialog
    {
        private readonly IOnlineUrls _onlineUrls;

        public PrivacyDialog(IOnlineUrls onlineUrls)
        {
            _onlineUrls = onlineUrls;
        }

        public PrivacyDialogResult ShowDialog()
        {
            var viewModel = new PrivacyDialogViewModel(_onlineUrls);
            new PrivacyDialogView(viewModel).ShowDialog();
            // Closing the window without Next leaves the view model's cancelled result.
            return viewModel.PrivacyDialogResult;
        }
    }
}
