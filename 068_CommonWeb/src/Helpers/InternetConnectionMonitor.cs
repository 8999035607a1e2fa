/*
 * Tracks network availability in two ways: through the NetworkChange event between Start and Stop,
 * and through on-demand checks with UpdateIsInternetConnectionAvailableAsync. Both routes go
 * through SetConnected, which raises ConnectionStatusChanged only when the value flips.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;

namespace Common.Web.Helpers
{
    /// <summary>
    /// Follows whether the machine has a network connection, from Start until Stop, and tells each
    /// change.
    /// </summary>
    public class InternetConnectionMonitor : IInternetConnectionMonitor
    {
        private bool _isStarted;

        public bool IsConnected { get; private set; }

        public event Action<bool> ConnectionStatusChanged;

        /// <summary>
        /// Checks synchronously and wraps the result in a finished task; it works without Start and
        /// can itself raise ConnectionStatusChanged.
        /// </summary>
        public Task<bool> UpdateIsInternetConnectionAvailableAsync()
        {
            SetConnected(NetworkInterface.GetIsNetworkAvailable());
            return Task.FromResult(IsConnected);
        }

        /// <summary>
        /// A second Start while already started returns early, so the handler is attached only
        /// once.
        /// </summary>
        public void Start(bool isChineseVersion = false)
        {
            if (_isStarted)
                return;

            _isStarted = true;
            // Set directly rather than through SetConnected, so listeners are not told the
            // starting value.
            IsConnected = NetworkInterface.GetIsNetworkAvailable();
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        public void Stop()
        {
            if (!_isStarted)
                return;

            _isStarted = false;
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
        }

        /// <summary>
        /// NetworkChange raises this on a thread of its own choosing, so listeners can be called
        /// off the thread that called Start.
        /// </summary>
        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            SetConnected(e.IsAvailable);
        }

        private void SetConnected(bool isConnected)
        {
            // Repeated reports, such as true followed by true, end here without an event.
            if (IsConnected == isConnected)
                return;

            IsConnected = isConnected;
            ConnectionStatusChanged?.Invoke(isConnected);
        }
    }
}
