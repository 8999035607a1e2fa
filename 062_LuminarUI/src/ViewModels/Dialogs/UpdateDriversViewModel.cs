/*
 * Backs a driver-update notice with an app icon and a "Don't show again" option. It has a close
 * command that raises CloseRequest and a command that opens a fixed driver download page through
 * the system shell.
 */
using System;
using System.Diagnostics;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    public class UpdateDriversViewModel : ObservableItem
    {
        private DelegateCommand _closeCommand;
        private DelegateCommand _openHttpLinkCommand;

        public event Action CloseRequest;

        public UpdateDriversViewModel(Uri appIcon)
        {
            AppIcon = appIcon;
        }

        public bool IsDontShowAgain { get; set; }

        public string DontShowAgainText => "Don't show again".Translate();

        public Uri AppIcon { get; }

        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(CloseExecute));

        public DelegateCommand OpenHttpLinkCommand =>
            _openHttpLinkCommand ?? (_openHttpLinkCommand = new DelegateCommand(OpenHttpLinkExecute));

        private void CloseExecute()
            => CloseRequest?.Invoke();

        private void OpenHttpLinkExecute()
        {
            try
            {
                // UseShellExecute hands the address to the system's default handler. Any failure
                // to start it is ignored, so the dialog stays usable.
                Process.Start(new ProcessStartInfo("https://www.intel.com/content/www/us/en/products/sku/211013/intel-iris-xe-max-graphics-96-eu/downloads.html")
                { UseShellExecute = true });
            }
            catch
            {
                // ignore
            }
        }
    }
}
