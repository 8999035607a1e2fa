/*
 * Refreshes portfolio albums on a ten-minute default schedule and also on demand when the internet
 * connection comes back or the licensed user changes. Both the scheduled cycle and the
 * event-driven refreshes run only when web spaces or the ecosystem license are available. Event
 * subscriptions are tied to StartSyncing and StopSyncing, so the handlers are attached only while
 * the service runs.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Logics.Attributes;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Native.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Managers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Services
{
    [Obfuscation(Exclude = true)]
    public class PortfolioSyncService : SyncServiceBase
    {
        private readonly PortfolioManager _portfolioManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IExtensionsManager _extensionsManager;

        protected override TimeSpan DefaultUpdateInterval => TimeSpan.FromMinutes(10);
        protected override string ServiceName => "PortfolioSyncService";

        public PortfolioSyncService(
            PortfolioManager portfolioManager, 
            IInternetConnectionMonitor connectionMonitor,
            ILicenseChecker licenseChecker,
            IExtensionsManager extensionsManager,
            DevicePowerNotificationListener devicePowerNotificationListener) : base(connectionMonitor, devicePowerNotificationListener)
        {
            _portfolioManager = portfolioManager;
            _licenseChecker = licenseChecker;
            _extensionsManager = extensionsManager;
        }

        public override void StartSyncing()
        {
            // The guard stops repeated starts from subscribing the handlers more than once, which
            // would trigger duplicate refreshes for each event.
            if (!IsServiceStarted)
            {
                base.StartSyncing();
                _connectionMonitor.ConnectionStatusChanged += OnConnectionStatusChanged;
                _licenseChecker.UserChanged += OnUserChanged;
            }
        }

        private void OnUserChanged(string userName)
        {
            RefreshAlbumsAsync();
        }

        public override void StopSyncing()
        {
            // Handlers are removed even if the service never started; removing a handler that was
            // not attached has no effect on a C# event.
            base.StopSyncing();
            _connectionMonitor.ConnectionStatusChanged -= OnConnectionStatusChanged;
            _licenseChecker.UserChanged -= OnUserChanged;
        }

        protected override async Task SyncAsync(CancellationToken cancellationToken)
        {
            if (!_extensionsManager.IsWebSpacesAvailable && !_licenseChecker.GetIsEcosystemAvailable())
            {
                return;
            }

            Log.CloudInfo($"Starting portfolio sync cycle...");
            // The scheduled path awaits the refresh with the cycle's token, unlike the
            // event-driven refreshes.
            await _portfolioManager.RefreshAlbumsAsync(cancellationToken);
            Log.CloudInfo($"Portfolio sync cycle completed successfully.");
        }

        private void OnConnectionStatusChanged(bool isConnected)
        {
            if (isConnected)
            {
                RefreshAlbumsAsync();
            }
        }

        /// <summary>
        /// The event handlers are synchronous, so this starts the refresh without a cancellation
        /// token and does not await it; the handler returns before the albums finish loading.
        /// </summary>
        private void RefreshAlbumsAsync()
        {
            if (_extensionsManager.IsWebSpacesAvailable || _licenseChecker.GetIsEcosystemAvailable())
            {
                _portfolioManager.RefreshAlbumsAsync().DontAwait();
            }
        }
    }
}
