/*
 * Init starts a loop that checks the device model every half second and, once a device is reported
 * connected, raises CloseRequest through the dispatcher. The Cancel command raises the same event
 * at once. DialogClosed cancels the shared token source, which ends a pending delay and suppresses
 * any late close request. The view therefore has to route its closed event to DialogClosed, or the
 * loop keeps polling.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Models;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    /// <summary>
    /// Waits for the phone or tablet to connect; the dialog closes itself once it has, or when the
    /// user cancels.
    /// </summary>
    public class ConnectToDeviceViewModel : ObservableItem
    {
        /// <summary>
        /// Bounds how late the dialog notices a connection: at most about half a second.
        /// </summary>
        private static readonly TimeSpan CheckInterval = TimeSpan.FromMilliseconds(500);

        private readonly IDeviceModel _deviceModel;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Owned by this instance and cancelled once, by DialogClosed; Init must not be called
        /// again after that.
        /// </summary>
        private readonly CancellationTokenSource _waitCancellation = new CancellationTokenSource();

        private DelegateCommand _cancelCommand;

        public event Action CloseRequest;

        public ConnectToDeviceViewModel(IDeviceModel deviceModel, IDispatcher dispatcher, IDialogCreator dialogCreator, bool isReconnection)
        {
            _deviceModel = deviceModel;
            _dispatcher = dispatcher;
            IsReconnection = isReconnection;
        }

        public bool IsReconnection { get; }

        public string Title => (IsReconnection ? "Reconnect your device" : "Connect your device").Translate();

        /// <summary>
        /// Cancel closes the dialog without touching the wait; the loop stops only when
        /// DialogClosed cancels the token.
        /// </summary>
        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(() => CloseRequest?.Invoke()));

        /// <summary>
        /// Starts waiting; a device that is already connected closes the dialog at once.
        /// </summary>
        public void Init()
        {
            // Not awaited: Init returns at once and the loop runs on its own.
            WaitForDeviceAsync(_waitCancellation.Token);
        }

        public void DialogClosed(object sender, EventArgs e)
        {
            _waitCancellation.Cancel();
        }

        private async void WaitForDeviceAsync(CancellationToken token)
        {
            try
            {
                // The flag is checked before the first delay, which is why an already connected
                // device needs no wait.
                while (!_deviceModel.IsDeviceConnected)
                {
                    // ConfigureAwait(false) lets later iterations resume on pool threads, which is
                    // why the close request goes through the dispatcher.
                    await Task.Delay(CheckInterval, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }

            // The last delay can finish just before cancellation; this check keeps a dialog that
            // is already closed from being asked to close again.
            if (!token.IsCancellationRequested)
            {
                _dispatcher.BeginInvoke(() => CloseRequest?.Invoke());
            }
        }
    }
}
