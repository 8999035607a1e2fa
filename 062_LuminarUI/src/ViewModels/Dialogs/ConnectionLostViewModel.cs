using System;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    /// <summary>
    /// Tells that the device disconnected before every file was sent; the view closes on
    /// CloseRequest.
    /// </summary>
    public class ConnectionLostViewModel : ObservableItem
    {
        private DelegateCommand _closeCommand;

        public event Action CloseRequest;

        public string Title => "Connection lost".Translate();

        public string Message => "The device was disconnected before all photos were sent.".Translate();

        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(() => CloseRequest?.Invoke()));
    }
}
